using Gears.SettingsManager;

namespace Gears.Util
{
    /// <summary>
    /// Where Gears keeps its files: the saved global values under the game's user-data folder, and
    /// the world settings in the save folder of a game.
    /// </summary>
    public static class GearsIO
    {
        private const string SavedModSettingsFolder = "Gears";
        private const string SavedModSettingsFileName = "SavedModSettings.xml";
        private const string WorldSettingsFileName = "WorldModSettings.xml";

        public static string GetSavedModSettingsDirectoryPath()
        {
            return GameIO.GetUserGameDataDir() + "/" + SavedModSettingsFolder;
        }

        public static string GetSavedModSettingsPath()
        {
            return GetSavedModSettingsDirectoryPath() + "/" + SavedModSettingsFileName;
        }

        /// <summary>
        /// The save folder of the game being played, from the world and game names in GamePrefs.
        /// </summary>
        public static string GetWorldSettingsDirectoryPath()
        {
            return GameIO.GetSaveGameDir();
        }

        public static string GetWorldSettingsPath()
        {
            return GetWorldSettingsDirectoryPath() + "/" + WorldSettingsFileName;
        }

        /// <summary>
        /// The save folder of the game that the New Game screen is about to start, so that its
        /// StartAsServer reads what was saved here.
        /// </summary>
        public static string GetNewGameWorldSettingsPath()
        {
            return GameIO.GetSaveGameDir(GamePrefs.GetString(EnumGamePrefs.GameWorld), GamePrefs.GetString(EnumGamePrefs.GameName)) + "/" + WorldSettingsFileName;
        }

        public static string AddModFolderPath(GearsMod mod, string path)
        {
            return mod.Mod.Path + "/" + path;
        }
    }
}
