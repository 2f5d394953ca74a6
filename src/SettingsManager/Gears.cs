/*
 * Entry point of the mod. The game-facing InitMod constructs a settings-manager instance without
 * keeping it, applies every Harmony patch in this assembly, and registers a game-awake handler
 * that finishes settings-manager setup. The IGearsMod-facing callbacks are empty here.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using HarmonyLib;
using System.Reflection;

namespace Gears.SettingsManager
{
    public class Gears : IGearsModApi, IModApi
    {
        private const string ModName = "com.Gears.Mod";
        private Harmony harmony;

        public void InitMod(Mod _modInstance)
        {
            // A non-null harmony means initialization has already run, so a repeated call returns
            // before patching a second time.
            if (harmony != null)
            {
                return;
            }

            new GearsSettingsManagerImpl();

            Logging.Inform("Loading Patch");
            harmony = new Harmony(ModName);
            harmony.PatchAll(Assembly.GetExecutingAssembly());
            Logging.Inform("Loaded Patch");

            // Settings-manager setup waits for the game-awake event instead of running during mod
            // init.
            ModEvents.GameAwake.RegisterHandler(InitSettingsManager);
        }

        public void InitSettingsManager(ref ModEvents.SGameAwakeData _data)
        {
            GearsSettingsManagerImpl.InitSettingsManager();
        }

        public void InitMod(IGearsMod modInstance)
        {

        }

        public void OnGlobalSettingsLoaded(IModGlobalSettings modSettings)
        {

        }

        public void OnWorldSettingsLoaded(GearsAPI.Settings.World.IModWorldSettings modSettings)
        {

        }
    }
}
