/*
 * Groups world settings under one named category that is itself a world setting. Children are kept
 * in a dictionary keyed by name and each child's Category link points back here, with creation
 * limited to selector, slider and switch settings. Merging hands an incoming setting to the child
 * with the same name, and saving writes the category's attributes and then each child's definition
 * inside a Category element.
 */
using System.Collections.Generic;
using System.Linq;
using GearsAPI.Settings;
using GearsAPI.Settings.World;
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;

namespace Gears.SettingsManager.Settings
{
    public class WorldModSettingsCategory: WorldModSetting, IWorldModSettingsCategory
    {
        /// <summary>
        /// One entry per setting name; Dictionary.Add throws on a name already present, so
        /// CreateSetting with a taken name throws.
        /// </summary>
        private readonly Dictionary<string, IWorldModSetting> settings;

        public WorldModSettingsCategory(string name, string displayName) : base(name, displayName)
        {
            settings = new Dictionary<string, IWorldModSetting>();

            // The category counts as its own Category, which is why
            // RemoveSetting(IWorldModSetting) has to refuse the category itself explicitly.
            category = this;
        }

        public IWorldModSetting GetSetting(string name)
        {
            // Returns null for an unknown name; a null name throws from the dictionary.
            return settings.ContainsKey(name) ? settings[name] : null;
        }

        public T GetSetting<T>(string name) where T : class, IWorldModSetting
        {
            return settings.TryGetValue(name, out var setting) && setting is T worldModSetting ? worldModSetting : null;
        }

        /// <summary>
        /// Only the three interface types tested below produce a setting; any other T leaves
        /// setting null, nothing is stored and null is returned. For example,
        /// CreateSetting&lt;ISwitchWorldSetting&gt;("pvp", key) stores a new SwitchWorldSetting
        /// under "pvp".
        /// </summary>
        public T CreateSetting<T>(string name, string displayKey) where T : class, IWorldModSetting
        {
            T setting = null;

            if(typeof(T) == typeof(ISelectorWorldSetting))
            {
                setting = new SelectorWorldSetting(name, displayKey) as T;
            }
            if (typeof(T) == typeof(ISliderWorldSetting))
            {
                setting = new SliderWorldSetting(name, displayKey) as T;
            }
            if (typeof(T) == typeof(ISwitchWorldSetting))
            {
                setting = new SwitchWorldSetting(name, displayKey) as T;
            }

            if(setting is WorldModSetting modSetting)
            {
                settings.Add(name, setting);
                // A new setting has no previous category, so setting its Category detaches
                // nothing.
                modSetting.Category = this;
            }

            
            return setting;
        }

        public T GetOrCreateSetting<T>(string name, string displayName) where T : class, IWorldModSetting
        {
            return settings.TryGetValue(name, out var setting) ? setting as T : CreateSetting<T>(name, displayName);
        }

        public bool AddSetting(IWorldModSetting setting)
        {
            // Refuses, returning false with no change, a setting already in this category, one
            // that is not a WorldModSetting, or one whose name is already taken.
            if (setting.Category != this && setting is WorldModSetting modSetting && !settings.ContainsKey(setting.Name))
            {
                settings.Add(setting.Name, setting);
                modSetting.Category = this;

                return true;
            }

            return false;
        }

        public bool RemoveSetting(string settingName)
        {
            if (settings.TryGetValue(settingName, out var setting) && setting is WorldModSetting modSetting) {
                modSetting.Category = null;
                return RemoveSettingInternal(settingName);
            }

            return false;
        }

        public bool RemoveSetting(IWorldModSetting setting)
        {
            // The category itself is refused, and only a setting whose Category is this category
            // is detached.
            if (setting != this && setting.Category == this && setting is WorldModSetting modSetting) {
                modSetting.Category = null;
                return RemoveSettingInternal(setting.Name);
            }

            return false;
        }

        internal bool RemoveSettingInternal(string settingName)
        {
            return settings.Remove(settingName);
        }

        /// <summary>
        /// The category itself comes first, then its children; a category with children a and b
        /// gives [category, a, b].
        /// </summary>
        public List<IWorldModSetting> GetAllSettings()
        {
            var output = settings.Values.ToList();
            output.Insert(0, this);
            return output;
        }


        /// <summary>
        /// Children only, without the category itself.
        /// </summary>
        internal List<IWorldModSetting> GetAllSettingsInternal()
        {
            return settings.Values.ToList();
        }

        /// <summary>
        /// A category holds no value of its own, and its children are not reset here.
        /// </summary>
        public override void SetToDefault()
        {

        }

        internal bool MergeSetting(IWorldModSetting mergingSetting)
        {
            // The call dispatches to the child's own merge, which ignores an incoming setting of a
            // different kind; the result is true whenever the name matched, even in that case.
            if (settings.TryGetValue(mergingSetting.Name, out var myOwnSetting) && myOwnSetting is ModSetting modSetting)
            {
                modSetting.MergeSettingFrom(mergingSetting);

                return true;
            }

            return false;
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // When handed the World element, a new Category element is nested under it; any other
            // element is written to directly.
            if(element.Name == "World")
            {
                var tmp = element;
                element = new XElement("Category");
                tmp.Add(element);
            }

            // Writes the ModSetting attributes directly instead of calling the base save, so a
            // category gets no defaultValue attribute.
            element.AddAttribute("name", name);
            element.AddAttribute("displayKey", displayKey);
            element.AddAttribute("tooltipKey", tooltipKey);

            // Each child is given the category element, so child types nest their own Selector,
            // Slider or Switch element inside it.
            foreach (var setting in settings.Values)
            {

                ((ModSetting)setting).SaveToXml(element);
            }

            return element;
        }
    }
}
