/*
 * Adds a modsetting function to the expressions used for conditional XML patches. After the game's
 * own function evaluation runs, a call named modsetting (in any case) is handled here. It takes
 * three arguments: the mod name, the settings group 'world' or 'global', and a dot-separated
 * setting path. The arguments are validated and the setting's current value becomes the function
 * result. Any invalid argument or unknown mod raises ArgumentException.
 */
using System;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;
using HarmonyLib;
using NCalc;

namespace Gears.SettingsManager.HarmonyPatches
{
	[HarmonyPatch(typeof(XmlPatchConditionEvaluator))]
	public class XmlPatchConditionEvaluator_Harmony
	{
		private const int ParameterLengthReq = 3;
		private const string ModSettingFunctionName = "modsetting";

		[HarmonyPostfix]
		[HarmonyPatch(nameof(XmlPatchConditionEvaluator.NCalcEvaluateFunction))]
		public static void NCalcEvaluateFunction(string _name, FunctionArgs _args, bool _ignoreCase)
		{
			// This runs after the original, so the result set here replaces whatever the original
			// left in _args.Result for this call.
			if (_name.EqualsCaseInsensitive("modsetting"))
			{
				modsetting(_args);
			}
		}

		public static void modsetting(FunctionArgs _args)
		{
			if (_args.Parameters.Length != ParameterLengthReq)
			{
				throw new ArgumentException(
					$"Calling function {ModSettingFunctionName} with invalid number of arguments ({_args.Parameters.Length}, expected {ParameterLengthReq})");
			}

			// Each parameter is evaluated as an expression. A non-string result fails the 'as
			// string' cast, giving null, which is rejected.
			string modName = _args.Parameters[0].Evaluate() as string;
			if (modName == null)
			{
				throw new ArgumentException($"Calling function {ModSettingFunctionName}: Parameter ModName expected string argument");
			}

			string settingsGroup = _args.Parameters[1].Evaluate() as string;
			if (settingsGroup == null)
			{
				throw new ArgumentException($"Calling function {ModSettingFunctionName}: Parameter SettingsGroup expected string argument");
			}

			if (!settingsGroup.EqualsCaseInsensitive("world") && !settingsGroup.EqualsCaseInsensitive("global"))
			{
				throw new ArgumentException($"Calling function {ModSettingFunctionName}: Parameter SettingsGroup expected to be either 'Global or World'");
			}

			string settingName = _args.Parameters[2].Evaluate() as string;
			if (settingName == null)
			{
				throw new ArgumentException($"Calling function {ModSettingFunctionName}: Parameter SettingName expected string argument");
			}

			IGearsMod gearsMod = GearsSettingsManager.GetGearsMod(modName);
			if (gearsMod == null)
			{
				throw new ArgumentException($"Calling function {ModSettingFunctionName}: mod {modName} could not be found");
			}

			
			// For example "General.Speed" splits into ["General", "Speed"], which are passed to
			// XmlPatchingUtil for lookup.
			string[] names = settingName.Split('.');

			// The group was already checked to be world or global, so anything that is not world
			// here takes the global path below.
			if (settingsGroup.EqualsCaseInsensitive("world"))
			{
				IWorldModSetting setting = XmlPatchingUtil.GetWorldSetting(gearsMod, names);
				_args.Result = setting.CurrentValue;
				return;
			}

			_args.Result = XmlPatchingUtil.GetGlobalSettingValue(gearsMod, names);
		}
	}
}
