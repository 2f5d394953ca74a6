/*
 * Keeps one mod's world settings grouped in categories, which are stored by name. It offers
 * category lookup and creation, flattened lists of settings across all categories, and two XML
 * writers: one for the setting definitions and one for the current values under a Mod element.
 * SaveSettings hands the actual save over to the owning GearsMod.
 */
using System.Collections.Generic;
using GearsAPI.Settings.World;
using System.Xml.Linq;
using System.Linq;

namespace Gears.SettingsManager.Settings
{
    public class WorldModSettings: IModWorldSettings
    {
        /// <summary>
        /// The owning mod, used to save and to name the Mod element in the values XML.
        /// </summary>
        private GearsMod gearsMod;


        /// <summary>
        /// Only WorldModSettingsCategory instances are ever stored, either through CreateCategory
        /// or through AddCategory's type check, so the casts below hold.
        /// </summary>
        private Dictionary<string, IWorldModSettingsCategory> categories;

        public WorldModSettings(GearsMod gearsMod)
        {
            this.gearsMod = gearsMod;
            categories = new Dictionary<string, IWorldModSettingsCategory>();
        }

        public IWorldModSettingsCategory GetCategory(string categoryName)
        {
            // Leaves category null when the name is unknown.
            categories.TryGetValue(categoryName, out var category);

            return category;
        }

        public IWorldModSettingsCategory CreateCategory(string categoryName, string displayName)
        {
            var category = new WorldModSettingsCategory(categoryName, displayName);

            // Dictionary.Add throws if a category with this name already exists.
            categories.Add(categoryName, category);

            return category;
        }

        public IWorldModSettingsCategory GetOrCreateCategory(string categoryName, string displayName)
        {
            return categories.TryGetValue(categoryName, out var category) ? category : CreateCategory(categoryName, displayName);
        }

        public bool AddCategory(IWorldModSettingsCategory category)
        {
            // Refuses null, any other implementation of the interface, and a name already in use.
            if (category != null && category is WorldModSettingsCategory modCategory && !categories.ContainsKey(modCategory.Name))
            {
                categories.Add(category.Name, category);

                return true;
            }

            return false;
        }

        public bool RemoveCategory(string categoryName)
        {
            // A null or empty name returns false instead of throwing from the dictionary.
            return !string.IsNullOrEmpty(categoryName) && categories.Remove(categoryName);
        }

        public bool RemoveCategory(IWorldModSettingsCategory category)
        {
            return category != null && categories.Remove(category.Name);
        }

        public List<IWorldModSettingsCategory> GetAllCategories()
        {
            return categories.Values.ToList();
        }

        /// <summary>
        /// Each category contributes itself plus its children, so two categories with 2 and 3
        /// children give 7 entries.
        /// </summary>
        public List<IWorldModSetting> GetAllWorldSettings()
        {
            List<IWorldModSetting> worldSettings = new List<IWorldModSetting>();

            foreach (WorldModSettingsCategory worldCategory in GetAllCategories())
            {
                worldSettings.AddRange(worldCategory.GetAllSettings());
            }

            return worldSettings;
        }

        public void SaveSettings()
        {
            gearsMod.SaveSettings();
        }

        internal bool RemoveCategoryInternal(string categoryName)
        {
            return categories.Remove(categoryName);
        }

        /// <summary>
        /// Looks in the categories in dictionary order and returns the first match, so a name used
        /// in two categories finds only one of them; categories themselves are not matched by name.
        /// </summary>
        internal IWorldModSetting GetWorldSetting(string settingName)
        {
            foreach (IWorldModSettingsCategory category in GetAllCategories())
            {
                var setting = ((WorldModSettingsCategory)category).GetSetting(settingName);

                if(setting != null)
                {
                    return setting;
                }
            }

            return null;
        }

        internal void SaveSettingsXml(XElement root)
        {
            // Each category nests its own Category element under root when root is the World
            // element.
            foreach (var category in categories.Values)
            {
                ((WorldModSettingsCategory)category).SaveToXml(root);
            }
        }

        /// <summary>
        /// Children only, without the category entries that GetAllWorldSettings includes.
        /// </summary>
        internal List<IWorldModSetting> GetAllWorldSettingsInternal()
        {
            List<IWorldModSetting> worldSettings = new List<IWorldModSetting>();

            foreach (var worldCategory in GetAllCategories())
            {
                worldSettings.AddRange(((WorldModSettingsCategory)worldCategory).GetAllSettingsInternal());
            }

            return worldSettings;      
        }

        internal void SaveWorldSettings(XElement parent)
        {
            var element = new XElement("Mod", new XAttribute("name", gearsMod.Mod.Name));
            parent.Add(element);

            foreach (var setting in GetAllWorldSettingsInternal())
            {
                // A null current value is written as an empty string so the value attribute is
                // always present.
                element.Add(new XElement("Setting", new XAttribute("name", setting.Name), new XAttribute("value", setting.CurrentValue ?? "")));
            }
        }

        internal int GetMaxCountOfSettings()
        {
            // The count includes one entry for each category itself, so the example above gives 7.
            return GetAllWorldSettings().Count;
        }
    }
}
