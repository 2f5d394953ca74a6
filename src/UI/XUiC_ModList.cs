/*
 * Lists the mods returned by GearsSettingsManagerImpl in the game's XUiC_List, with each ListData
 * wrapping one GearsMod. Opening the list or changing the sort rebuilds every entry from scratch
 * and sorts by the current SortType. The next Update then resets the scroll view and selects the
 * first entry.
 */
using Gears.SettingsManager;
using Quartz.Views;
using System;

namespace Gears.UI
{
    public class XUiC_ModList : XUiC_List<XUiC_ModList.ListData>
    {
        public enum SortType
        {
            Alphabetically,
            LoadOrder,
            HasSettings
        }

        public class ListData : XUiListEntry<XUiC_ModList.ListData>
        {
            private XUiC_ModList parentController;
            private GearsMod mod;

            public ListData(XUiC_ModList parent, GearsMod mod)
            {
                this.parentController = parent;
                this.mod = mod;
            }

            /// <summary>
            /// In HasSettings mode the comparison runs other-against-this, so mods with global
            /// settings sort first. For example, if this has none and other has some,
            /// true.CompareTo(false) is 1 and this sorts after. Ties, and the Alphabetically mode,
            /// fall back to a culture-sensitive compare of display names.
            /// </summary>
            public override int CompareTo(XUiC_ModList.ListData _otherEntry)
            {
                int hasSettings = 0;
                if (parentController.sortType == SortType.HasSettings)
                {
                    hasSettings = _otherEntry.mod.HasGlobalSettings().CompareTo(this.mod.HasGlobalSettings());
                }

                return hasSettings != 0 ? hasSettings : string.Compare(this.mod.Mod.DisplayName, _otherEntry.mod.Mod.DisplayName);
            }

            public override bool MatchesSearch(string searchString)
            {
                // Case-insensitive substring match on the display name; an empty search string
                // matches every mod.
                return this.mod.Mod.DisplayName.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            public GearsMod GetMod() { return mod; }
            public string GetModName() { return mod.Mod.DisplayName; }
            public string GetModAuthor() { return mod.Mod.Author; }
            public string GetModVersion() { return mod.Mod.VersionString; }
            public bool HasIcon() { return mod.HasIcon(); }
            public bool HasSettings() { return mod.HasGlobalSettings(); }
        }

        private const string TAG = "ModList";
        /// <summary>
        /// Set by RebuildList and consumed by the next Update, which delays the scroll reset and
        /// first-entry selection until then.
        /// </summary>
        private bool listRebuilt = false;
        private SortType sortType = SortType.HasSettings;
        [XuiBindComponent("scrollviewModList", true)] XUiV_ScrollView scrollView;

        public SortType SortListBy { get { return sortType; } }

        public override void OnOpen()
        {
            base.OnOpen();
            RebuildList(false);
        }

        public override void RebuildList(bool _resetFilter = false)
        {
            // Entries are cleared before refilling so that repeated rebuilds don't duplicate mods.
            allEntries.Clear();
            RebuildListInternal();
            base.RebuildList(_resetFilter);
            listRebuilt = true;
        }

        public override void Update(float _dt)
        {
            base.Update(_dt);

            if (listRebuilt)
            {
                if (scrollView != null)
                {
                    scrollView.ResetPositionDelayed(3);
                }
                base.SelectedEntryIndex = 0;
                listRebuilt = false;
            }
        }

        [XuiXmlBinding("modCount")]
        public int GetModCount()
        {
            return GearsSettingsManagerImpl.GetMods().Count;
        }

        /// <summary>
        /// Steps through the enum in declared order and wraps after the third value: HasSettings
        /// (2) + 1 gives 3, which goes back to Alphabetically. Only the mode changes; the caller
        /// must rebuild the list to apply it.
        /// </summary>
        public SortType CycleSortListBy()
        {
            this.sortType = (SortType)(((int)this.sortType) + 1);
            if ((int)this.sortType > 2)
            {
                this.sortType = SortType.Alphabetically;
            }

            return this.sortType;
        }

        private void RebuildListInternal()
        {
            foreach (GearsMod mod in GearsSettingsManagerImpl.GetMods())
            {
                allEntries.Add(new ListData(this, mod));
            }

            // LoadOrder keeps the order from GetMods; every other mode sorts with
            // ListData.CompareTo.
            if (sortType != SortType.LoadOrder)
            {
                allEntries.Sort();
            }
        }
    }
}
