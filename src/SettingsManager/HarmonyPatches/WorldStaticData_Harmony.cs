/*
 * Carries world mod settings between server and client through the game's config-file transfer. On
 * the server, the cached compressed settings are sent to each client as an extra config package.
 * On the client, a config file with the matching name is intercepted and loaded; its values are
 * logged, mods are notified, and the game's own handling is skipped. After the game's
 * received-config coroutine finishes, a fallback resets every world setting to its default and
 * notifies mods if nothing was loaded. OnWorldSettingsLoadedCalled links these steps.
 */
using System;
using System.Collections;
using Gears.SettingsManager.Settings;
using Gears.SettingsManager.Settings.XmlLoading;
using Gears.Source.SettingsManager.Data;
using GearsAPI.Settings.World;
using HarmonyLib;

namespace Gears.SettingsManager.HarmonyPatches
{
	[HarmonyPatch(typeof(WorldStaticData))]
	public class WorldStaticData_Harmony
	{
		private const string ConfigFileName = "WorldModSettings";
		/// <summary>
		/// Set true by the server start patch and by ReceivedConfigFile. LoadDefaultWorldSettings
		/// reads it and clears it so the next session starts unset.
		/// </summary>
		public static bool OnWorldSettingsLoadedCalled { get; internal set; } = false;

		/// <summary>
		/// Sends the WorldModSettings to the client
		/// It only sends the WorldModSettings if it was loaded
		/// </summary>
		[HarmonyPrefix]
		[HarmonyPatch(nameof(WorldStaticData.SendXmlsToClient))]
		public static void SendXmlsToClient(ClientInfo _cInfo)
		{
			if (WorldSettingsStaticData.Instance == null ||
			    WorldSettingsStaticData.Instance.WorldSettingsCompressedData == null)
			{
				// Without cached data no package is sent, and the client later falls back to
				// defaults.
				return;
			}
			
			_cInfo.SendPackage(((NetPackageConfigFile) NetPackageManager.GetPackage<NetPackageConfigFile>()).Setup(ConfigFileName, WorldSettingsStaticData.Instance.WorldSettingsCompressedData));
		}

		/// <summary>
		/// Loads the WorldModSettings if it was received on the client
		/// </summary>
		[HarmonyPrefix]
		[HarmonyPatch(nameof(WorldStaticData.ReceivedConfigFile))]
		public static bool ReceivedConfigFile(string _name, byte[] _data)
		{
			if (!_name.EqualsCaseInsensitive(ConfigFileName))
			{
				// Returning true lets the game handle every other config file normally. The name
				// match ignores case.
				return true;
			}

			Logging.Inform($"Received config file '{_name}' from server. Len: {_data.Length}");

			XmlFile data = WorldSettingsStaticData.FromCompressedData(_data).WorldSettingsXml;

			WorldSettingsFromXml.LoadWorldSettingsFromXmlFile(data);
			Logging.Inform("Loaded World Mod Settings");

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

			OnWorldSettingsLoadedCalled = true;
			foreach (var mod in GearsSettingsManagerImpl.GetMods())
			{
				mod.OnWorldSettingsLoaded();
			}

			// Returning false skips the game's original handler for this file, since it was fully
			// handled above.
			return false;

		}


		/// <summary>
		/// This is a quickfix method that checks if the world mod settings were loaded
		/// If the server doesn't send the WorldModSettings we will fallback to loading the Mods Default settings
		/// </summary>
		[HarmonyPostfix]
		[HarmonyPatch(nameof(WorldStaticData.handleReceivedConfigs))]
		public static IEnumerator handleReceivedConfigs(IEnumerator __result)
		{
			// The original coroutine is yielded first so it runs to completion before the fallback
			// check. This postfix replaces the enumerator the game receives.
			yield return __result;
			yield return LoadDefaultWorldSettings();
		}

		private static IEnumerator LoadDefaultWorldSettings()
		{
			// Settings already arrived, so the flag is cleared for the next session and the loaded
			// values are left alone.
			if (OnWorldSettingsLoadedCalled)
			{
				OnWorldSettingsLoadedCalled = false;
				yield break;
			}
			
			Logging.Inform("No World ModSettings recieved");
			

			Logging.Inform("Loaded World Mod Settings");

			foreach (var mod in GearsSettingsManagerImpl.GetMods())
			{
				if (mod.HasWorldSettings())
				{
					if (mod.WorldSettings is WorldModSettings settings)
					{
						foreach (IWorldModSetting worldSetting in settings.GetAllWorldSettingsInternal())
						{
							// Each world setting's current value is overwritten with its default
							// before the mods are notified.
							worldSetting.CurrentValue = worldSetting.DefaultValue;
							Console.WriteLine($"{mod.Mod.Name}.{worldSetting.Category.Name}.{worldSetting.Name} = {worldSetting.CurrentValue}");
						}
					}
				}
			}
			foreach (var mod in GearsSettingsManagerImpl.GetMods())
			{
				mod.OnWorldSettingsLoaded();
			}
		}
	}
}
