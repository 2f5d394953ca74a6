/*
 * After the color picker builds its saturation/vibrance texture, the texture is set to clamp so
 * sampling at its edges does not wrap around to the opposite side.
 */
using GearsAPI.Settings;
using HarmonyLib;
using UnityEngine;

namespace Gears.SettingsManager.HarmonyPatches
{
    [HarmonyPatch(typeof(XUiC_ColorPicker))]
    public class XUiC_ColorPicker_Harmony
    {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(XUiC_ColorPicker.setupSaturationVibranceTexture))]
        public static void SetupSaturationVibranceTexture(XUiC_ColorPicker __instance)
        {
            ((XUiV_TextureBased)__instance.svPicker).texture.wrapMode = TextureWrapMode.Clamp;
        }
    }
}
