using System.Collections.Generic;

namespace GearsAPI.Settings
{
    /// <summary>
    /// The way other mods reach the loaded mods' settings. Gears sets the instance when it starts.
    /// </summary>
    public abstract class GearsSettingsManager
    {
        protected internal static GearsSettingsManager instance;

        /// <summary>
        /// Returns null when no mod of that name is loaded.
        /// </summary>
        public static IGearsMod GetGearsMod(string modName)
        {
            return instance?.GetGearsModInternal(modName);
        }

        /// <summary>
        /// Every loaded mod, in load order.
        /// </summary>
        public static List<IGearsMod> GetMods()
        {
            return instance?.GetModsInternal() ?? new List<IGearsMod>();
        }

        protected internal abstract List<IGearsMod> GetModsInternal();

        protected internal abstract IGearsMod GetGearsModInternal(string modName);
    }
}
