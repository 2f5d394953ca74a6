using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;

namespace GearsAPI.Settings
{
    /// <summary>
    /// A loaded mod as Gears sees it: the game's Mod with its global and world settings.
    /// </summary>
    public interface IGearsMod
    {
        Mod Mod { get; }
        IModGlobalSettings GlobalSettings { get; }
        IModWorldSettings WorldSettings { get; }
        string BannerPath { get; set; }
        string IconPath { get; set; }

        bool HasGlobalSettings();
        bool HasWorldSettings();
        bool HasGearsApi();
        bool HasBanner();
        bool HasIcon();

        /// <summary>
        /// Writes the mod's ModSettings.xml and the saved values of its global settings.
        /// </summary>
        bool SaveSettings();
    }
}
