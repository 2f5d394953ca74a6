/*
 * Holds one named tab of global mod settings as a map from category name to category, and writes
 * it out as XML. Categories enter through CreateCategory, which builds a
 * GlobalModSettingsCategory, or through AddCategory, which accepts only that class. Both point the
 * category's Tab back at this tab, and the public RemoveCategory overloads clear that link.
 * Display name and tooltip text come from Localization using the stored keys. SaveToXml writes the
 * tab's definition with its categories, while SaveCurrentSettingValueToXml writes only each
 * setting's current value under a Tab element named after the tab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;
using GearsAPI.Settings.Global;

namespace Gears.SettingsManager.Settings
{
    public class GlobalModSettingsTab : IGlobalModSettingsTab
    {
        private readonly string name;

        public string Name
        {
            get => name;
        }

        private readonly string displayKey;

        public string DisplayKey
        {
            get => displayKey;
        }

        /// <summary>
        /// Unlike name and displayKey, the tooltip key can be changed after construction through
        /// TooltipKey; HasToolTip reports whether one is set.
        /// </summary>
        protected string tooltipKey;

        public string TooltipKey
        {
            get => tooltipKey;
            set => tooltipKey = value;
        }

        /// <summary>
        /// Keyed by category name. Every value is a GlobalModSettingsCategory, because
        /// CreateCategory and AddCategory admit nothing else, and that is what lets
        /// GetAllModSettings and the XML writers cast without checking.
        /// </summary>
        private readonly Dictionary<string, IGlobalModSettingsCategory> categories;

        public GlobalModSettingsTab(string name, string displayKey)
        {
            this.name = name;
            this.displayKey = displayKey;
            categories = new Dictionary<string, IGlobalModSettingsCategory>();
        }

        public IGlobalModSettingsCategory GetCategory(string categoryName)
        {
            categories.TryGetValue(categoryName, out var category);
            return category;
        }

        public IGlobalModSettingsCategory CreateCategory(string categoryName, string displayNameKey)
        {
            var newcat = new GlobalModSettingsCategory(categoryName, displayNameKey);
            // Dictionary.Add throws ArgumentException when the name is already used;
            // GetOrCreateCategory avoids this by looking the name up first.
            categories.Add(categoryName, newcat);
            newcat.Tab = this;
            return newcat;
        }

        public IGlobalModSettingsCategory GetOrCreateCategory(string categoryName, string displayNameKey)
        {
            if (categories.TryGetValue(categoryName, out var category))
            {
                return category;
            }

            return CreateCategory(categoryName, displayNameKey);
        }

        public bool AddCategory(IGlobalModSettingsCategory category)
        {
            // Returns false and adds nothing for a category of another class or one whose name is
            // already taken; an existing entry is never replaced.
            if (category is GlobalModSettingsCategory gcategory && !categories.ContainsKey(gcategory.Name))
            {
                categories.Add(category.Name, category);
                gcategory.Tab = this;
                return true;
            }

            return false;
        }

        public bool RemoveCategory(string categoryName)
        {
            if (categories.TryGetValue(categoryName, out var category))
            {
                if (category is GlobalModSettingsCategory gcategory)
                {
                    // Removed before its Tab is cleared, since clearing it also detaches it here.
                    bool removed = categories.Remove(categoryName);
                    gcategory.Tab = null;
                    return removed;
                }
            }

            return false;
        }

        public bool RemoveCategory(IGlobalModSettingsCategory category)
        {
            if (category is GlobalModSettingsCategory gcategory)
            {
                // Returns whether an entry under that name was removed, but the passed category's
                // Tab is cleared either way, even when nothing was stored under its name.
                bool removed = categories.Remove(category.Name);
                gcategory.Tab = null;
                return removed;
            }

            return false;
        }

        public List<IGlobalModSettingsCategory> GetAllCategories()
        {
            // Returns a new list, so the dictionary can change while a caller iterates the result.
            return categories.Values.ToList();
        }

        public List<IGlobalModSetting> GetAllModSettings()
        {
            var allSettings = new List<IGlobalModSetting>();
            foreach (var category in GetAllCategories())
            {
                allSettings.AddRange(((GlobalModSettingsCategory)category).GetAllSettings());
            }

            return allSettings;
        }


        public string GetDisplayName()
        {
            // A non-empty displayKey is always localized and its result returned as is. Only
            // without a key is the raw name tried as a key, falling back to the name itself when
            // that lookup gives null or empty.
            if (!string.IsNullOrEmpty(displayKey))
            {
                return Localization.Get(displayKey);
            }

            var text = Localization.Get(name);
            if (string.IsNullOrEmpty(text))
            {
                text = name;
            }

            return text;
        }

        public bool HasToolTip()
        {
            return !string.IsNullOrEmpty(tooltipKey);
        }

        public string GetToolTipText()
        {
            return Localization.Get(tooltipKey);
        }

        /// <summary>
        /// Drops the entry without touching the category's Tab, unlike RemoveCategory.
        /// </summary>
        internal bool RemoveCategoryInternal(string categoryName)
        {
            return categories.Remove(categoryName);
        }

        internal XElement SaveToXml(XElement element)
        {
            // Given the top-level Global element, a new Tab child is created under it and filled.
            // Any other element is taken to be this tab's own element and is written into
            // directly.
            if (element.Name.LocalName == "Global")
            {
                var parent = element;
                element = new XElement("Tab");
                parent.Add(element);
            }

            element.AddAttribute("name", name);
            element.AddAttribute("displayKey", displayKey);
            element.AddAttribute("tooltipKey", tooltipKey);

            foreach (var category in categories.Values)
            {
                ((GlobalModSettingsCategory)category).SaveToXml(element);
            }

            return element;
        }

        internal XElement SaveCurrentSettingValueToXml(XElement parent)
        {
            // Only the name attribute identifies the tab in this output; each category then
            // appends its settings' values under it.
            var tabReset = new XElement("Tab", new XAttribute("name", name));
            parent.Add(tabReset);
            foreach (var category in categories.Values)
            {
                ((GlobalModSettingsCategory)category).SaveCurrentSettingValueToXml(tabReset);
            }

            // Returns the caller's parent, not the new Tab element.
            return parent;
        }
    }
}
