/*
 * Helpers for a UI texture view: one sets its path, the other detaches and destroys the texture it
 * currently shows and clears its texture URIs.
 */
using UnityEngine;

namespace Gears.SettingsManager.Extensions
{
    public static class XUiV_TextureExtension
    {
        public static void LoadTexture(this XUiV_Texture textureView, string path)
        {
            textureView.Path = path;
        }

        public static void UnloadExternalTexture(this XUiV_Texture textureView)
        {
            Texture oldTexture = ((XUiV_TextureBased)textureView).Texture;

            if (oldTexture != null)
            {
                ((XUiV_TextureBased)textureView).uiTexture.mainTexture = null;

                ((XUiV_TextureBased)textureView).texture = null;

                // The texture is taken off the UI widget and the view and the view is marked dirty
                // before the texture is destroyed, so neither keeps a reference to a destroyed
                // object.
                textureView.SetDirty();

                Object.DestroyImmediate(oldTexture);
            }

            textureView.TextureUris = null;
        }
    }
}
