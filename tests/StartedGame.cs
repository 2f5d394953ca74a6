using System.IO;
using System.Linq;

namespace Gears.Tests
{
    /// <summary>
    /// The game started once in this process the way the start command starts it: the mod loader
    /// loads Gears and the example from a game folder of their own, then GameAwake.
    /// </summary>
    public static class StartedGame
    {
        private static GameRun run;

        public static GameRun Run
        {
            get
            {
                if (run == null)
                {
                    run = new GameRun();
                    GameIO.UserDataDir = run.UserDir;
                    ModManager.LoadMods(Path.Combine(run.GameDir, "Mods"));
                    ModEvents.GameAwake.Invoke();
                }
                return run;
            }
        }
    }
}
