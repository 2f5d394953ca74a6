/*
 * A sample mod that uses the three Gears callbacks in their order. InitMod builds a Yes/No switch
 * in code and gives a PlayerAction a default key. OnGlobalSettingsLoaded then hands that action to
 * the Action binding from ModSettings.xml and logs every global value. OnWorldSettingsLoaded logs
 * every world value. The action field links the first two callbacks.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;
using InControl;

namespace ExampleMod
{
    /// <summary>
    /// Gears finds this class in the mod's assembly, creates it and calls it back.
    /// </summary>
    public class ExampleMod : IGearsModApi
    {
        /// <summary>
        /// Made once per instance, so the default binding from InitMod and the Action setting refer
        /// to the same PlayerAction.
        /// </summary>
        private readonly PlayerAction action = new PlayerAction("ExampleAction");

        public void InitMod(IGearsMod modInstance)
        {
            Log.Out($"[ExampleMod] InitMod {modInstance.Mod.Name}");

            // Made in code; the settings of ModSettings.xml are merged into the same category.
            var category = modInstance.GlobalSettings.GetOrCreateTab("General", "exampleTabGeneral").GetOrCreateCategory("Main", "exampleCategoryMain");
            var fromCode = category.CreateSetting<ISwitchGlobalSetting>("FromCode", "exampleFromCode");
            fromCode.SetSwitchValues("No", "Yes");
            // "Yes" is the right value given to SetSwitchValues just above.
            fromCode.DefaultValue = "Yes";
            fromCode.OnSettingChanged += (setting, newValue) => Log.Out($"[ExampleMod] {setting.Name} changed to {newValue}");

            action.AddDefaultBinding(new BindingSource("F"));
        }

        public void OnGlobalSettingsLoaded(IModGlobalSettings modSettings)
        {
            var category = modSettings.GetTab("General").GetCategory("Main");
            // Action and Difficulty are not created in InitMod, so they must come from
            // ModSettings.xml, which is merged into this same category.
            category.GetSetting<IControlBindingSetting>("Action").PlayerAction = action;
            category.GetSetting("Difficulty").OnSettingChanged += (setting, newValue) => Log.Out($"[ExampleMod] {setting.Name} changed to {newValue}");

            foreach (IGlobalModSetting setting in modSettings.GetAllGlobalSettings())
            {
                // Categories are themselves global settings and show up in this list without a
                // value, so they are skipped.
                if (setting is IGlobalModSettingsCategory)
                    continue;
                // The value text depends on the kind of setting: the text value, the colour as
                // "r,g,b,a" bytes, the bound action's name, or empty for any other kind.
                string value = setting is IGlobalValueSetting valueSetting ? valueSetting.CurrentValue
                    : setting is IColorSelectorGlobalSetting colorSetting ? colorSetting.CurrentColor.ToSDString()
                    : setting is IControlBindingSetting bindingSetting ? bindingSetting.PlayerAction?.Name : "";
                Log.Out($"[ExampleMod] OnGlobalSettingsLoaded {setting.Category.Name}.{setting.Name} = {value}");
            }
        }

        public void OnWorldSettingsLoaded(IModWorldSettings modSettings)
        {
            foreach (IWorldModSetting setting in modSettings.GetAllWorldSettings())
            {
                // World categories are world settings too, so they are filtered out the same way.
                if (!(setting is IWorldModSettingsCategory))
                    Log.Out($"[ExampleMod] OnWorldSettingsLoaded {setting.Category.Name}.{setting.Name} = {setting.CurrentValue}");
            }
        }
    }
}
