/*
 * Window that hosts the mod list and the mod detail panel. A selection in the list is passed to
 * the panel, the sort button cycles the list's sort mode and updates its localized tooltip, and
 * Back closes the window. The static instance and ID come from the last Init, and OpenModsWindow
 * records which window to reopen on close before opening this one.
 */
using Gears.SettingsManager;

namespace Gears.UI
{
    public class XUiC_ModsWindow : XUiController
    {
        private const string TAG = "ModsWindow";
        /// <summary>
        /// Set to the window group id in Init and empty until then; used to open and close this
        /// window.
        /// </summary>
        public static string ID = "";

        /// <summary>
        /// The static methods go through this field, so they work only after Init has run.
        /// </summary>
        private static XUiC_ModsWindow instance;

        private XUiC_Button btnBack;
        private XUiC_Button btnSortList;
        private XUiC_ModList modList;
        private XUiC_ModPanel modPanel;
        XUi openingXui;
        string windowToOpen;

        public override void Init()
        {
            base.Init();
            ID = WindowGroup.Id;
            btnBack = GetChildById("btnBack") as XUiC_Button;
            
            if (btnBack != null)
            {
                btnBack.OnPress += this.BackOnPress;
            }

            btnSortList = GetChildById("btnSortList") as XUiC_Button;

            if (btnSortList != null)
            {
                btnSortList.OnPress += this.SortOnPress;
            }

            modList = GetChildById("modList") as XUiC_ModList;
            if (modList != null)
            {
                modList.SelectionChanged += this.ModList_SelectionChanged;
            }

            if (modList != null && btnSortList != null)
            {
                // The tooltip key is gearsSortBy plus the enum name, e.g. gearsSortByHasSettings
                // for the default mode.
                string sortLocString = "gearsSortBy" + modList.SortListBy.ToString();
                btnSortList.ViewComponent.ToolTip = Localization.Get(sortLocString);
            }

            modPanel = GetChildById("modPanel") as XUiC_ModPanel;

            instance = this;
        }

        private void ModList_SelectionChanged(XUiC_List<XUiC_ModList.ListData> list, XUiC_ModList.ListData previousEntry, XUiC_ModList.ListData newEntry)
        {
            // A null new entry leaves the panel showing the previous mod.
            if (newEntry != null)
            {
                modPanel.Mod = newEntry.GetMod();
            }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            IsDirty = true;
            // The in-game menu flag stays set while this window is open and is cleared by Back.
            XUi.InGameMenuOpen = true;
        }

        public override void OnClose()
        {
            base.OnClose();
            // Closing reopens the window recorded by OpenModsWindow through the stored XUi, so
            // both fields must have been set by that method beforehand.
            openingXui.playerUI.windowManager.Open(windowToOpen, true);
        }

        private void BackOnPress(XUiController sender, int mouseButton)
        {
            Logging.Inform(TAG, "Back button pressed");
            this.xui.playerUI.windowManager.Close(ID);
            XUi.InGameMenuOpen = false;
        }

        private void SortOnPress(XUiController _sender, int _mouseButton)
        {
            if (modList is null)
                return;

            // The explicit RebuildList applies the new mode, and the list reselects its first
            // entry on its next Update.
            XUiC_ModList.SortType newSortType = modList.CycleSortListBy();
            btnSortList.ViewComponent.ToolTip = Localization.Get("gearsSortBy" + newSortType.ToString());
            modList.RebuildList();
        }

        public static void OpenModsWindow(XUi openingXui, string windowToOpen)
        {
            instance.openingXui = openingXui;
            instance.windowToOpen = windowToOpen;
            instance.xui.playerUI.windowManager.Open(ID, true);
        }

        public static string GetModsWindowName()
        {
            // Returns the view component's id rather than the window group ID.
            return instance.ViewComponent.ID;
        }
    }
}
