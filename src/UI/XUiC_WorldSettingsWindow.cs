/*
 * Hosts the world settings panel with Save, Default and Back buttons, and decides which file the
 * settings are loaded from and saved to. Open sets IsNewGame, which picks the path, loads that
 * file if it exists and then shows the window. Save creates the file's folder when needed, writes
 * through the settings manager and then hands the press on to the panel. Back and the Cancel
 * hotkey close the window group.
 */
using System.IO;

namespace Gears.UI
{
    public class XUiC_WorldSettingsWindow : XUiController
    {
        private const string TAG = "XUiC_WorldSettingsWindow";
        public bool IsNewGame = false;

        [XuiBindComponent(true)]
        XUiC_WorldSettings worldSettings;

        [XuiBindComponent("btnSave", true)]
        public readonly XUiC_Button btnSave;

        [XuiBindComponent("btnDefault", true)]
        public readonly XUiC_Button btnDefault;

        [XuiBindComponent("btnBack", true)]
        public readonly XUiC_Button btnBack;

        public override void Init()
        {
            base.Init();
        }

        public override void Update(float _dt)
        {
            base.Update(_dt);
            // The hotkey is handled only while hotkeys are allowed for this view, and it calls the
            // Back handler with mouse button -1, so it acts the same as pressing Back.
            if (XUiUtils.HotkeysAllowedFor(viewComponent, false) && xui.playerUI.playerInput.PermanentActions.Cancel.WasReleased)
            {
                this.BtnBack_OnPressed(this, -1);
            }
        }

        /// <summary>
        /// The file Save writes: the new game's or the current world's.
        /// </summary>
        private string GetWorldSettingsPath()
        {
            return IsNewGame ? Gears.Util.GearsIO.GetNewGameWorldSettingsPath() : Gears.Util.GearsIO.GetWorldSettingsPath();
        }

        public void SaveWorldSettings()
        {
            var path = GetWorldSettingsPath();

            // Creating the folder first means the write does not depend on the folder already
            // existing.
            if (!SdDirectory.Exists(System.IO.Path.GetDirectoryName(path)))
                SdDirectory.CreateDirectory(System.IO.Path.GetDirectoryName(path));

            Gears.SettingsManager.GearsSettingsManagerImpl.SaveWorldSettings(path);
            Logging.Inform("Saving World Settings to " + path);
        }

        [XuiBindEvent("OnPress", "btnBack")]
        public void BtnBack_OnPressed(XUiController sender, int mouseButton)
        {
            xui.playerUI.windowManager.Close(this.windowGroup, false);
        }

        [XuiBindEvent("OnPress", "btnDefault")]
        void BtnDefault_OnPressed(XUiController sender, int mouseButton)
        {
            worldSettings.BtnDefault_OnPress(sender, mouseButton);
        }

        [XuiBindEvent("OnPress", "btnSave")]
        public void BtnSave_OnPressed(XUiController _sender, int _mouseButton)
        {
            // A press on a disabled Save button is ignored, and the file is written before the
            // panel is notified.
            if (!this.btnSave.ViewComponent.Enabled)
                return;
            
            this.SaveWorldSettings();
            this.worldSettings.BtnSave_OnPressed(_sender, _mouseButton);
        }

        public static void Open(XUi _xui, bool isNewGame)
        {
            var childByType = _xui.GetChildByType<XUiC_WorldSettingsWindow>();

            // IsNewGame must be set before the path is read, since it selects which file is
            // loaded.
            childByType.IsNewGame = isNewGame;

            // The rows show what Save last wrote for that game; without a file the values in
            // memory stay.
            var path = childByType.GetWorldSettingsPath();
            if (SdFile.Exists(path))
                Gears.SettingsManager.Settings.XmlLoading.WorldSettingsFromXml.LoadWorldSettingsFromFile(path);

            _xui.playerUI.windowManager.Open(childByType.windowGroup, false);
        }
    }
}
