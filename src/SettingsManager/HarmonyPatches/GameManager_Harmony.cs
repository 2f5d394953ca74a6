/*
 * Runs before the game starts as a server. It loads world mod settings from the world's settings
 * file if that file exists, writes the settings back, and caches the written file so it can be
 * sent to clients. It then logs every world setting of each mod and notifies each mod. Worlds
 * named "Empty" or "Playtesting" skip all of this. The flag it sets tells WorldStaticData_Harmony
 * that settings were already loaded, so its default fallback does not run.
 */
using System;
using Gears.SettingsManager.Settings;
using Gears.SettingsManager.Settings.XmlLoading;
using Gears.Source.SettingsManager.Data;
using Gears.Util;
using GearsAPI.Settings;
using GearsAPI.Settings.World;
using HarmonyLib;

namespace Gears.SettingsManager.HarmonyPatches
{
	[HarmonyPatch(typeof(GameManager))]
	public class GameManager_Harmony
	{
		[HarmonyPrefix]
		[HarmonyPatch(nameof(GameManager.StartAsServer))]
		public static void StartAsServer(bool _offline)
		{
			string serverName = GamePrefs.GetString(EnumGamePrefs.GameWorld);

			// Playtesting and "Empty" indicates the Playtesting world was chosen in the main menu
			if (serverName.Equals("Empty") || serverName.Equals("Playtesting"))
			{
				return;
			}

			Logging.Inform("Loading World Settings");

			// Load the World Settings from the world settings file
			var xmlFile = GearsIO.GetWorldSettingsPath();
			// A missing file is not an error: loading is skipped, but the save below still runs.
			if (SdFile.Exists(xmlFile))
			{
				WorldSettingsFromXml.LoadWorldSettingsFromFile(xmlFile);
			}

			var worldSettingsDirectoryPath = GearsIO.GetWorldSettingsDirectoryPath();
			if (!SdDirectory.Exists(worldSettingsDirectoryPath))
			{
				SdDirectory.CreateDirectory(worldSettingsDirectoryPath);
			}
			// Saving runs whether or not a file was loaded, which is why the directory is created
			// first when it is absent.
			GearsSettingsManagerImpl.SaveWorldSettings(xmlFile);
			
			// Cache the loaded WorldModSettings.xml for easy networking
			WorldSettingsStaticData.FromXmlFile(new XmlFile(GearsIO.GetWorldSettingsDirectoryPath(), "WorldModSettings.xml", false, false));

			Logging.Inform("World Settings Saved");
		

			// Logs each world setting as Mod.Category.Setting = value to the console.
			foreach (var mod in GearsSettingsManagerImpl.GetMods())
			{
				if (mod.HasWorldSettings())
				{
					if (mod.WorldSettings is WorldModSettings settings)
					{
						foreach (IWorldModSetting worldSetting in settings.GetAllWorldSettingsInternal())
						{
							Console.WriteLine($"{mod.Mod.Name}.{worldSetting.Category.Name}.{worldSetting.Name} = {worldSetting.CurrentValue}");
						}
					}
				}
			}

			// The flag is set before the mods are notified, so the client-side fallback in
			// WorldStaticData_Harmony sees settings as loaded and does not apply defaults.
			WorldStaticData_Harmony.OnWorldSettingsLoadedCalled = true;
			foreach (var mod in GearsSettingsManagerImpl.GetMods())
			{
				mod.OnWorldSettingsLoaded();
			}
		}
	}
}
