/*
 * The world settings panel shows one page per mod that has world settings. Each page is filled by
 * pointing its existing option rows at that mod's settings. OnOpen maps mods to pages and tab
 * buttons by index. Row edits come back through SettingOnValueChanged into a set of edited
 * settings, and that set alone enables or disables Save. After the window has written the file,
 * BtnSave_OnPressed empties the set again.
 */
using System.Collections.Generic;
using Gears.SettingsManager;
using Gears.SettingsManager.Settings;
using GearsAPI.Settings.World;

namespace Gears.UI
{
    /// <summary>
    /// World settings panel: one page per mod with world settings, chosen by its tab button. Rows
    /// write their values to the settings at once; edits since the last save keep Save enabled.
    /// </summary>
    public class XUiC_WorldSettings : XUiC_ModPanelBase
    {
        private const string TAG = nameof(XUiC_WorldSettings);

        [XuiBindComponent(true)]
        private XUiC_TabSelector tabSelector;

        [XuiBindComponent(true)]
        private XUiC_TabSelectorTab[] pages;

        [XuiBindComponent(true)]
        private XUiC_TabButton[] tabButtons;

        /// <summary>
        /// This button belongs to the parent window, not to this panel, and may be absent, which
        /// UpdateSaveButton allows for.
        /// </summary>
        private XUiC_Button btnSave;
        /// <summary>
        /// Refilled on each open. Its index i matches pages[i] and tabButtons[i].
        /// </summary>
        private List<GearsMod> mods = new List<GearsMod>();

        /// <summary>
        /// Settings edited since the window opened or last saved.
        /// </summary>
        private readonly HashSet<ModSetting> updatedSettings = new HashSet<ModSetting>();

        public override void Init()
        {
            base.Init();

            // The cast gives null if the window has no matching button; later code checks for
            // that.
            btnSave = GetParentWindow().Controller.GetChildById("btnSave") as XUiC_Button;

            // Handlers are attached once here. Each open only changes which setting a row shows,
            // so the rows keep their handlers.
            foreach (XUiC_WorldSettingsOption option in GetChildrenByType<XUiC_WorldSettingsOption>())
            {
                option.OnValueChanged += SettingOnValueChanged;
            }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            // Every open starts with no edits, so Save is disabled until a row changes.
            updatedSettings.Clear();
            UpdateSaveButton();

            // Returning here leaves the pages and tab buttons as the previous open set them.
            if (!GearsSettingsManagerImpl.AreModsLoaded())
            {
                Logging.Warning(TAG, "No mods loaded, no world settings to show");
                return;
            }

            mods = GearsSettingsManagerImpl.GetModsWithWorldSettings();
            // The loop runs over pages, not mods. With 3 pages and 2 mods, page 2 gets an empty
            // list and its tab button is hidden. A mod past the last page gets no page.
            for (int i = 0; i < pages.Length; i++)
            {
                List<IWorldModSetting> settings = i < mods.Count ? mods[i].WorldSettings.GetAllWorldSettings() : new List<IWorldModSetting>();
                PopulatePage(pages[i], settings);

                // There may be fewer tab buttons than pages.
                if (i < tabButtons.Length)
                {
                    tabButtons[i].ViewComponent.IsVisible = i < mods.Count;
                    // The label is reached through the button's SimpleButton child. If any step is
                    // missing, the text is not set and no error is raised.
                    if (tabButtons[i].GetChildByType<XUiC_SimpleButton>()?.GetChildById("tabButtonLabel")?.ViewComponent is XUiV_Label label)
                    {
                        label.Text = i < mods.Count ? mods[i].Mod.DisplayName : "";
                    }
                }
            }

            // Cleared because the rows may now show other settings than before.
            HoveredSettingsController = null;
            RefreshBindings();
        }

        private void PopulatePage(XUiC_TabSelectorTab page, List<IWorldModSetting> settings)
        {
            List<XUiC_WorldSettingsOption> options = page.GetChildrenByType<XUiC_WorldSettingsOption>();
            // Settings beyond the number of rows are not shown; only this warning is logged.
            if (settings.Count > options.Count)
            {
                Logging.Warning(TAG, "Amount of World Settings is larger than the amount of XUiC_WorldSettingsOption Controllers");
            }

            for (int i = 0; i < options.Count; i++)
            {
                // Rows past the list get a null setting and are hidden. With 5 rows and 3
                // settings, rows 0 to 2 show and rows 3 and 4 are hidden.
                options[i].Setting = i < settings.Count ? settings[i] : null;
                options[i].ViewComponent.IsVisible = i < settings.Count;
            }
        }

        /// <summary>
        /// The layout reads this count from the manager on each refresh, not from the mods field.
        /// </summary>
        [XuiXmlBinding("worldModsCount")]
        public int BindingWorldModsCount()
        {
            return GearsSettingsManagerImpl.GetModsWithWorldSettingsCount();
        }

        [XuiXmlBinding("worldSettingsCount")]
        public int BindingWorldSettingsCount()
        {
            return GearsSettingsManagerImpl.GetMaxWorldSettingsCount();
        }

        private void SettingOnValueChanged(ModSetting setting, string newValue)
        {
            // A null value takes the setting out of the edited set; any other value adds it.
            // Because the set is a HashSet, a setting edited many times counts once.
            if (newValue == null)
                updatedSettings.Remove(setting);
            else
                updatedSettings.Add(setting);

            UpdateSaveButton();
        }

        /// <summary>
        /// Resets the rows of the page shown.
        /// </summary>
        public void BtnDefault_OnPress(XUiController sender, int mouseButton)
        {
            // The selected index can lie outside the pages, for example -1, and then nothing is
            // reset.
            if (tabSelector.SelectedTabIndex < 0 || tabSelector.SelectedTabIndex >= pages.Length)
                return;

            foreach (XUiC_WorldSettingsOption option in pages[tabSelector.SelectedTabIndex].GetChildrenByType<XUiC_WorldSettingsOption>())
            {
                // Only rows on the selected page are reset, so other mods' pages keep their
                // values.
                option.SetToDefault();
            }
        }

        /// <summary>
        /// Called after the window wrote the file: the edits are saved now.
        /// </summary>
        public void BtnSave_OnPressed(XUiController sender, int mouseButton)
        {
            Logging.Inform(TAG, $"World settings of {mods.Count} mods saved");
            // Nothing is written here. Emptying the set turns Save off until the next edit.
            updatedSettings.Clear();
            UpdateSaveButton();
        }

        private void UpdateSaveButton()
        {
            if (btnSave != null)
            {
                // Save stays enabled only while at least one setting is in the edited set.
                btnSave.ViewComponent.Enabled = updatedSettings.Count != 0;
            }
        }
    }
}
