namespace Gears.UI
{
    /// <summary>
    /// Replaces the game's New Game / Continue Game screen with one that has a world settings
    /// button.
    /// </summary>
    public class XUiC_NewContinueGame : global::XUiC_NewContinueGame
    {
        private const string TAG = "NewContinueGameGears";

        private XUiC_Button btnWorldSettings;

        public override void Init()
        {
            base.Init();
            btnWorldSettings = GetChildById("btnWorldSettings") as XUiC_Button;
            // Throws in Init if the layout has no "btnWorldSettings" child.
            btnWorldSettings.OnPress += WorldSettingsOnPress;
        }

        private void WorldSettingsOnPress(XUiController _sender, int _mouseButton)
        {
            Logging.Inform(TAG, "World settings button pressed");

            // The screen's mode decides whether Save writes the new game's or the current world's
            // file.
            XUiC_WorldSettingsWindow.Open(xui, IsNewGame);
        }
    }
}
