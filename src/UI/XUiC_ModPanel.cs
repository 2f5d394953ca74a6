/*
 * Detail panel for the mod chosen in the list. XML bindings show the mod's name, author, version
 * and description, along with a banner texture and buttons that open its website after a
 * confirmation dialog or its folder in the file explorer. Setting Mod only marks the panel dirty.
 * The next Update refreshes the bindings and hands the mod's global settings to the child
 * XUiC_ModSettings, or null when there are no tabs. That Update also toggles the website button
 * and loads or unloads the banner.
 */
using Gears.SettingsManager;
using Gears.SettingsManager.Extensions;
using Gears.SettingsManager.Settings;
using Gears.Util;
using UnityEngine;

namespace Gears.UI
{
    public class XUiC_ModPanel : XUiC_ModPanelBase
    {
        private const string TAG = "ModPanel";
        private GearsMod mod;

        private XUiC_ModSettings modSettings;
        private XUiV_Texture texture;
        private XUiC_Button websiteButton;
        private XUiC_Button modFolderButton;
        [XuiBindComponent("scrollviewDescription", true)]
        XUiV_ScrollView descriptionView;
        private ModSetting hoveredSetting;
        private XUiC_SettingsOption hoverSettingsController;

        public XUiC_ModSettings ModSettingsController { get => modSettings; }

        public GearsMod Mod
        {
            get => mod;
            set
            {
                // Assigning the same mod again leaves the panel clean, so its settings are not
                // rebuilt.
                if (this.mod != value)
                {
                    this.mod = value;
                    this.IsDirty = true;
                }
            }
        }

        public override void Init()
        {
            base.Init();
            // Children are looked up by id and cast with as, so a missing or differently typed
            // child leaves its field null; the buttons and texture are null-checked before use.
            modSettings = GetChildById("ModSettings") as XUiC_ModSettings;
            texture = (GetChildById("ModBanner")?.ViewComponent as XUiV_Texture);

            websiteButton = GetChildById("ModWebsite") as XUiC_Button;
            if (websiteButton != null)
            {
                websiteButton.OnPress += WebsiteButton_OnPress;
            }

            modFolderButton = GetChildById("ModFolder") as XUiC_Button;
            if (modFolderButton != null)
            {
                modFolderButton.OnPress += ModFolderButton_OnPress;
            }
        }

        public override void Update(float _dt)
        {
            base.Update(_dt);

            // Refresh work runs once per change and only once a mod is set; a dirty panel with no
            // mod stays dirty.
            if (IsDirty && mod != null)
            {
                RefreshBindings();
                IsDirty = false;

                if (mod.GlobalSettings.GetTabs().Count > 0)
                {
                    this.modSettings.GlobalSettings = mod.GlobalSettings;
                }
                else
                {
                    // Passing null makes the settings controller hide its tabs and options on its
                    // next Update.
                    this.modSettings.GlobalSettings = null;
                }

                if (websiteButton != null)
                {
                    // The website button is disabled, not hidden, when the mod lists no website.
                    websiteButton.ViewComponent.Enabled = !string.IsNullOrEmpty(mod.Mod.Website);
                }

                if (texture != null)
                {
                    if (!mod.HasBanner())
                    {
                        texture.UnloadExternalTexture();
                    }
                    else
                    {
                        string modBannerPath = GearsIO.AddModFolderPath(mod, mod.BannerPath);
                        // The banner file is loaded only when the first loaded URI differs from
                        // this mod's banner path, so a refresh for the same mod reuses the loaded
                        // texture.
                        if (texture.textureUris.Length == 0 || texture.textureUris[0] != modBannerPath)
                        {
                            texture.LoadTexture(modBannerPath);
                        }
                    }
                }
            }
        }

        public override void OnOpen()
        {
            base.OnOpen();
        }

        private void ModFolderButton_OnPress(XUiController _sender, int _mouseButton)
        {
            if (mod is null)
                return;

            GameIO.OpenExplorer(mod.Mod.Path);
        }

        private void WebsiteButton_OnPress(XUiController _sender, int _mouseButton)
        {
            if (mod is null || string.IsNullOrEmpty(mod.Mod.Website))
                return;

            // The website is shown in a confirmation dialog instead of being opened directly.
            XUiC_MessageBoxWindowGroup.ShowUrlConfirmationDialog(this.xui, mod.Mod.Website);
        }

        [XuiXmlBinding("ModName")]
        public string ModNameBinding()
        {
            // With no mod selected, each text binding returns an empty string so the field renders
            // blank.
            if (mod is null)
                return "";

            return mod.Mod.DisplayName;
        }

        [XuiXmlBinding("ModAuthor")]
        public string ModAuthorBinding()
        {
            if (mod is null)
                return "";

            return mod.Mod.Author;
        }

        [XuiXmlBinding("ModVersion")]
        public string ModVersionBinding()
        {
            if (mod is null)
                return "";

            return mod.Mod.VersionString;
        }

        [XuiXmlBinding("ModDescription")]
        public string ModDescriptionBinding()
        {
            if (mod is null)
                return "";

            return mod.Mod.Description;
        }

        [XuiXmlBinding("HasBanner")]
        public bool ModHasBannerBinding()
        {
            return (mod != null ? mod.HasBanner() : false);
        }
    }
}
