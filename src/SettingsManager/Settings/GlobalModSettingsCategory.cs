/*
 * Groups global settings under one named category that is itself a global setting and sits on a
 * tab. Child settings are kept in a dictionary keyed by name. Creating, adding or removing a child
 * keeps both that dictionary and the child's Category and Tab links in step, and changing the
 * category's tab passes the new tab down to each child. Saving walks the category and then its
 * children, either as full definitions nested under a Tab element or as name and current value
 * pairs only. Merging hands an incoming setting to the child with the same name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;

namespace Gears.SettingsManager.Settings
{
    public class GlobalModSettingsCategory : GlobalModSetting, IGlobalModSettingsCategory
    {
        /// <summary>
        /// One entry per setting name; Dictionary.Add throws on a name already present, so
        /// CreateSetting with a taken name throws instead of replacing.
        /// </summary>
        private readonly Dictionary<string, IGlobalModSetting> settings;

        public override IGlobalModSettingsTab Tab
        {
            get => tab;
            // Moving a category detaches it from its old tab, if any, and pushes the new tab down
            // to every child.
            internal set
            {
                if (tab != value) {
                    if (tab is GlobalModSettingsTab currentTab) {
                        currentTab.RemoveCategoryInternal(name);
                    }
                    tab = value;
                    foreach (GlobalModSetting setting in GetAllSettingsInternal().Cast<GlobalModSetting>()) {
                        setting.Tab = tab;
                    }
                }
            }
        }

        public GlobalModSettingsCategory(string name, string displayKey) : base(name, displayKey)
        {
            settings = new Dictionary<string, IGlobalModSetting>();

            // The category counts as its own Category, which is why
            // RemoveSetting(IGlobalModSetting) has to refuse the category itself explicitly.
            category = this;
        }

        public IGlobalModSetting GetSetting(string name)
        {
            // Returns null for an unknown name; a null name throws from the dictionary.
            return settings.ContainsKey(name) ? settings[name] : null;
        }

        public T GetSetting<T>(string name) where T : class, IGlobalModSetting
        {
            // Returns null both when the name is missing and when the stored setting is not a T.
            return settings.TryGetValue(name, out var setting) && setting is T worldModSetting ? worldModSetting : null;
        }

        /// <summary>
        /// Only the four interface types tested below produce a setting; any other T, including a
        /// concrete class, leaves setting null, so nothing is stored and null is returned. For
        /// example, CreateSetting&lt;ISliderGlobalSetting&gt;("volume", key) builds a
        /// SliderSetting, stores it under "volume" and gives it this category and tab.
        /// </summary>
        public T CreateSetting<T>(string name, string displayKey) where T : class, IGlobalModSetting
        {
            T setting = null;

            if (typeof(T) == typeof(IControlBindingSetting)) {
                setting = new ControlBindingSetting(name, displayKey) as T;
            }
            if (typeof(T) == typeof(ISelectorGlobalSetting)) {
                setting = new SelectorSetting(name, displayKey) as T;
            }
            if (typeof(T) == typeof(ISliderGlobalSetting)) {
                setting = new SliderSetting(name, displayKey) as T;
            }
            if (typeof(T) == typeof(ISwitchGlobalSetting)) {
                setting = new SwitchSetting(name, displayKey) as T;
            }

            if (setting is GlobalModSetting modSetting)
            {
                settings.Add(name, setting);

                modSetting.Category = this;
                modSetting.Tab = tab;
            }


            return setting;
        }

        public T GetOrCreateSetting<T>(string name, string displayName) where T : class, IGlobalModSetting
        {
            // If the name exists but holds a different type, the result is null and nothing new is
            // created.
            return settings.TryGetValue(name, out var setting) ? setting as T : CreateSetting<T>(name, displayName);
        }

        public bool AddSetting(IGlobalModSetting setting)
        {
            // Refuses, returning false with no change, a setting already in this category, one
            // that is not a GlobalModSetting, or one whose name is already taken.
            if (setting.Category != this && setting is GlobalModSetting modSetting && !settings.ContainsKey(setting.Name))
            {
                settings.Add(setting.Name, setting);

                modSetting.Category = this;
                modSetting.Tab = tab;

                return true;
            }

            return false;
        }

        public bool RemoveSetting(string settingName)
        {
            if (settings.TryGetValue(settingName, out var setting) && setting is GlobalModSetting modSetting) {
                modSetting.Category = null;
                modSetting.Tab = null;
                return RemoveSettingInternal(settingName);
            }

            return false;
        }

        public bool RemoveSetting(IGlobalModSetting setting)
        {
            // The category itself is refused, and only a setting whose Category is this category
            // is detached.
            if (setting != this && setting.Category == this && setting is GlobalModSetting modSetting) {
                modSetting.Category = null;
                modSetting.Tab = null;
                return RemoveSettingInternal(setting.Name);
            }

            return false;
        }

        /// <summary>
        /// The category itself comes first, then its children; a category with children a and b
        /// gives [category, a, b].
        /// </summary>
        public List<IGlobalModSetting> GetAllSettings()
        {
            var output = settings.Values.ToList();
            output.Insert(0, this);
            return output;
        }


        /// <summary>
        /// Children only, without the category itself; the Tab setter uses this to reach each
        /// child.
        /// </summary>
        internal List<IGlobalModSetting> GetAllSettingsInternal()
        {
            return settings.Values.ToList();
        }

        /// <summary>
        /// A category holds no value of its own, and its children are not reset here.
        /// </summary>
        public override void SetToDefault()
        {

        }

        internal bool RemoveSettingInternal(string settingName)
        {
            return settings.Remove(settingName);
        }

        internal bool MergeSetting(IModSetting mergingSetting)
        {
            // Succeeds only when a child with the incoming name exists; that child then copies
            // what it lacks from the incoming setting.
            Logging.Out("Trying to merge Setting " + mergingSetting.Name);
            if (settings.TryGetValue(mergingSetting.Name, out var myOwnSetting) && myOwnSetting is GlobalModSetting modSetting)
            {
                modSetting.MergeSettingFrom(mergingSetting);

                return true;
            }

            return false;
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // When handed the Tab element, a new Category element is nested under it and used from
            // here on; any other element is written to directly.
            if(element.Name == "Tab")
            {
                var tmp = element;
                element = new XElement("Category");
                tmp.Add(element);
            }


            base.SaveToXml(element);

            // Each child is given the category element, so child types can nest their own element
            // inside it.
            foreach (var setting in settings.Values)
            {
                    ((ModSetting)setting).SaveToXml(element);
            }

            return element;
        }

        protected internal override XElement SaveCurrentSettingValueToXml(XElement parent)
        {
            // Unlike SaveToXml, this writes only each child's current value and returns the parent
            // element rather than the new Category element.
            var element = new XElement("Category", new XAttribute("name", name));

            parent.Add(element);

            foreach (var setting in settings.Values)
            {
                ((GlobalModSetting)setting).SaveCurrentSettingValueToXml(element);
            }

            return parent;
        }
    }
}
