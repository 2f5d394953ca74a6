using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;

namespace GearsAPI.Settings
{
    /// <summary>
    /// Implemented by a mod that uses Gears. Each class implementing it in a mod's assemblies gets
    /// an instance, made through its parameterless constructor, and these callbacks in this order.
    /// </summary>
    public interface IGearsModApi
    {
        /// <summary>
        /// Called once at GameAwake, before any setting is read from ModSettings.xml, so settings
        /// made here are merged with those of the file.
        /// </summary>
        void InitMod(IGearsMod modInstance);

        /// <summary>
        /// Called once the definitions and the saved values of the global settings are loaded.
        /// </summary>
        void OnGlobalSettingsLoaded(IModGlobalSettings modSettings);

        /// <summary>
        /// Called when a game starts or a client gets the host's world settings, only for a mod
        /// that has world settings.
        /// </summary>
        void OnWorldSettingsLoaded(IModWorldSettings modSettings);
    }
}
