/*
 * Tracks which settings row the pointer is over and feeds that setting's name and description to
 * the panel's XML bindings. Setting HoveredSettingsController moves the hover flag from the old
 * row to the new one and derives HoveredSetting from it. A changed HoveredSetting refreshes the
 * bindings and flags the description scroll view for a reset, which Update performs on its next
 * call.
 */
namespace Gears.UI
{
    public class XUiC_ModPanelBase : XUiController
    {

        private Gears.SettingsManager.Settings.ModSetting hoveredSetting = null;
        private XUiC_SettingsOption hoverSettingsController = null;

        public XUiC_SettingsOption HoveredSettingsController
        {
            get => this.hoverSettingsController;
            set
            {
                // Assigning the same row again returns early, so its hover flag and the bindings
                // are left as they are.
                if (hoverSettingsController == value)
                    return;
                
                if(HoveredSettingsController != null)
                    this.HoveredSettingsController.SettingHovered = false;

                this.hoverSettingsController = value;

                if (this.HoveredSettingsController != null)
                    this.HoveredSettingsController.SettingHovered = true;

                // Because the property is typed as XUiC_SettingsOption, this test is true for any
                // non-null row, and a row whose Setting is not a ModSetting still yields null.
                if (this.HoveredSettingsController is XUiC_SettingsOption)
                    this.HoveredSetting = this.HoveredSettingsController.Setting as Gears.SettingsManager.Settings.ModSetting;
                else
                    this.HoveredSetting = null;
            }
        }

        public Gears.SettingsManager.Settings.ModSetting HoveredSetting
        {
            get => this.hoveredSetting;
            set
            {
                if (this.hoveredSetting == value)
                    return;
                
                this.hoveredSetting = value;
                this.RefreshBindings();
                // The reset is only flagged here and carried out in Update.
                this.resetScrollViewPosition = true;
            }
        }

        [XuiBindComponent("scrollviewDescription", true)]
        XUiV_ScrollView descriptionView; 
        bool resetScrollViewPosition;
        public override void Update(float _dt)
        {
            base.Update(_dt);

            if(resetScrollViewPosition)
            {
                descriptionView.ResetPosition();
                resetScrollViewPosition = false;
            }
        }

        [XuiXmlBinding("SettingHovered")]
        public bool HasSettingHoveredBinding()
        {
            return hoveredSetting != null;
        }

        [XuiXmlBinding("SettingName")]
        public string SettingNameBinding()
        {
            return hoveredSetting != null ? hoveredSetting.GetDisplayName() : "";
        }

        [XuiXmlBinding("SettingDescription")]
        public string SettingDescBinding()
        {
            return hoveredSetting != null ? hoveredSetting.GetToolTipText() : "";
        }

    }
}
