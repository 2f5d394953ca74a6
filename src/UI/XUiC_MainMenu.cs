/*
 * Adds a Mods button to the game's main menu. Pressing it closes the menu's window group and opens
 * the mods window, passing the main menu's ID.
 */
namespace Gears.UI
{
    public class XUiC_MainMenu : global::XUiC_MainMenu
    {
        private const string TAG = "MainMenuGears";

        private XUiC_Button btnMods;

        public override void Init()
        {
            base.Init();
            btnMods = GetChildById("btnMods") as XUiC_Button;
            btnMods.OnPress += ModsOnPress;
        }

        private void ModsOnPress(XUiController _sender, int _mouseButton)
        {
            Logging.Inform(TAG, "Mods button pressed");
            xui.playerUI.windowManager.Close(windowGroup, false);

            // The main menu's ID comes from the game's own class.
            XUiC_ModsWindow.OpenModsWindow(xui, global::XUiC_MainMenu.ID);
        }
    }
}
