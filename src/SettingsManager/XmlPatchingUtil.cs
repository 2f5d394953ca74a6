using System;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;

namespace Gears.SettingsManager
{
    /// <summary>
    /// Finds the setting that a modsetting() call of an XML patch names: Tab.Category.Setting for
    /// a global setting, Category.Setting for a world setting. What can't be found throws
    /// ArgumentException, which the patches report with the file and line.
    /// </summary>
    public static class XmlPatchingUtil
    {
        public static IWorldModSetting GetWorldSetting(IGearsMod gearsMod, string[] names)
        {
            if (names.Length != 2)
            {
                throw new ArgumentException($"World setting '{string.Join(".", names)}' of mod {gearsMod.Mod.Name} expected as Category.Setting");
            }

            IWorldModSettingsCategory category = gearsMod.WorldSettings.GetCategory(names[0]);
            if (category == null)
            {
                throw new ArgumentException($"World category {names[0]} of mod {gearsMod.Mod.Name} could not be found");
            }

            IWorldModSetting setting = category.GetSetting(names[1]);
            if (setting == null)
            {
                throw new ArgumentException($"World setting {names[0]}.{names[1]} of mod {gearsMod.Mod.Name} could not be found");
            }

            return setting;
        }

        /// <summary>
        /// A colour setting gives its colour as ToSDString; a setting without a value throws.
        /// </summary>
        public static string GetGlobalSettingValue(IGearsMod gearsMod, string[] names)
        {
            if (names.Length != 3)
            {
                throw new ArgumentException($"Global setting '{string.Join(".", names)}' of mod {gearsMod.Mod.Name} expected as Tab.Category.Setting");
            }

            IGlobalModSettingsTab tab = gearsMod.GlobalSettings.GetTab(names[0]);
            if (tab == null)
            {
                throw new ArgumentException($"Global tab {names[0]} of mod {gearsMod.Mod.Name} could not be found");
            }

            IGlobalModSettingsCategory category = tab.GetCategory(names[1]);
            if (category == null)
            {
                throw new ArgumentException($"Global category {names[0]}.{names[1]} of mod {gearsMod.Mod.Name} could not be found");
            }

            IGlobalModSetting setting = category.GetSetting(names[2]);
            if (setting is IGlobalValueSetting valueSetting)
            {
                return valueSetting.CurrentValue;
            }
            if (setting is IColorSelectorGlobalSetting colorSetting)
            {
                return colorSetting.CurrentColor.ToSDString();
            }

            throw new ArgumentException($"Global setting {string.Join(".", names)} of mod {gearsMod.Mod.Name} could not be found or has no value");
        }
    }
}
