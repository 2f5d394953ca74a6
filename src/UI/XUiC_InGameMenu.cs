/*
 * Adds a Mods button to the in-game menu. Pressing it keeps the game paused, closes this window
 * group and opens the mods window, passing this menu's ID.
 */
namespace Gears.UI
{
    public class XUiC_InGameMenu : XUiC_InGameMenuWindow
    {
        private const string TAG = "InGameMenu";
        private XUiC_SimpleButton btnMods;

        public override void Init()
        {
            base.Init();
            btnMods = GetChildById("btnMods") as XUiC_SimpleButton;
            btnMods.OnPressed += ModsOnPress;
        }

        private void ModsOnPress(XUiController _sender, int _mouseButton)
        {
            continueGamePause = true;

            // Closes the menu before opening the mods window.
            Logging.Inform(TAG, "Mods button pressed");
            xui.playerUI.windowManager.Close(windowGroup, false);

            XUiC_ModsWindow.OpenModsWindow(xui, ID);
        }
    }
}
