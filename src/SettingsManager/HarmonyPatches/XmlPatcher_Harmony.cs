/*
 * After the game applies conditional blocks to an XML file, every modsetting(...) call written
 * inside an attribute value is replaced with the named setting's current value.
 * ApplyModSettingValue scans all attributes, cuts out each call's argument list, and passes the
 * split arguments to ModSettingEvaluator. That method validates them and looks up a world or
 * global setting. Replacement repeats until the attribute holds no call. Errors are logged with
 * the attribute's line and position and then rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;
using HarmonyLib;

namespace Gears.SettingsManager.HarmonyPatches
{
	[HarmonyPatch(typeof(XmlPatcher))]
	public class XmlPatcher_Harmony
	{
		private const int ParameterLengthReq = 3;
		private const string ModSettingFunctionName = "modsetting";


		[HarmonyPostfix]
		[HarmonyPatch(nameof(XmlPatcher.ApplyConditionalXmlBlocks))]
		public static IEnumerator ApplyConditionalXmlBlocks(IEnumerator __result, string _xmlName, XmlFile _xmlFile, MicroStopwatch _timer, XmlPatcher.EEvaluator _evaluator, Action _errorCallback)
		{
			// The original enumerator is yielded first, so the conditional blocks are applied
			// before substitution runs.
			yield return __result;
			yield return ApplyModSettingValue(_xmlName, _xmlFile);
		}

		private static IEnumerator ApplyModSettingValue(string xmlName, XmlFile xmlFile)
		{
			// Selects every attribute in the document.
			var xpathQuery = $"//@*";

			List<XObject> results = null;
			if (xmlFile.GetXpathResults(xpathQuery, ref results))
			{
				foreach (XObject item in results)
				{
					XAttribute xAttribute = item as XAttribute;
					if (xAttribute != null)
					{
						string value = xAttribute.Value;
						// This loops because one attribute may hold several calls. Each pass
						// replaces one call's exact text wherever it occurs, then rechecks the
						// rewritten value.
						while (value.ContainsCaseInsensitive("modsetting("))
						{
							Logging.Out("attribute name = " + xAttribute.Name);
							Logging.Out("attribute value = " + value);

							//Parse the whole string to find the function call (apparently you can do stuff like <XXX attribute="{issomething?modsetting(xxx):modsetting(bla)}" />)
							int indexOf = value.IndexOf("modsetting(", StringComparison.OrdinalIgnoreCase);
							// The prefix is cut from the value itself, so it keeps the casing as
							// written, for example "ModSetting(", and the later search string
							// matches.
							string functionCallPrefix = value.Substring(indexOf, ModSettingFunctionName.Length+1);

							// This is everything after the opening parenthesis. For
							// "{modsetting('M','world','Cat.Val')}" it is
							// "'M','world','Cat.Val')}".
							string entireFunctionCall = value.Substring(value.IndexOf("modsetting(", StringComparison.OrdinalIgnoreCase) + ModSettingFunctionName.Length+1);
							try
							{
								// Arguments end at the first ')'. If no ')' exists, IndexOf returns -1
								// and Substring throws ArgumentOutOfRangeException, an ArgumentException
								// that the catch below reports.
								entireFunctionCall = entireFunctionCall.Substring(0, entireFunctionCall.IndexOf(')'));

								// Quotes are stripped and the text split on commas, giving
								// ["M","world","Cat.Val"]. A comma inside an argument produces
								// more than three parts and is rejected by the evaluator.
								string[] splittedArguments = entireFunctionCall.Replace("'", "").Split(',');

								// The call text is rebuilt from the unstripped argument text, for
								// example "modsetting('M','world','Cat.Val')", so the quotes still
								// match the attribute value.
								string functionSearchString = $"{functionCallPrefix}{entireFunctionCall})";
								xAttribute.Value = xAttribute.Value.Replace(functionSearchString, ModSettingEvaluator(splittedArguments));
								 // value is refreshed so the loop condition tests the rewritten
								 // attribute.
								 value = xAttribute.Value;
							}
							catch (ArgumentException e)
							{
								Logging.Warning($"XML.{xmlName} ({xAttribute.Name}, line {((IXmlLineInfo) xAttribute).LineNumber} at pos {((IXmlLineInfo) xAttribute).LinePosition}): {e.Message}");
								// Rethrowing sends the error out of the coroutine after the
								// warning is logged.
								throw e;
							}
						}
					}
				}

			}
			// Cached XPath results are released once all attributes have been processed.
			xmlFile.ClearXpathResults();
			yield break;
		}

		/// <summary>
		/// Arguments are trimmed, so spaces around commas are allowed. An argument that is empty
		/// after trimming is rejected the same way as a missing one.
		/// </summary>
		public static string ModSettingEvaluator(string[] args)
		{
			
			if (args.Length != ParameterLengthReq)
			{
				throw new ArgumentException(
					$"{ModSettingFunctionName} with invalid number of arguments ({args.Length}, expected {ParameterLengthReq})");
			}

			string modName = args[0].Trim();
			if (string.IsNullOrEmpty(modName))
			{
				throw new ArgumentException($"{ModSettingFunctionName}: Parameter ModName expected string argument");
			}

			string settingsGroup = args[1].Trim();
			if (string.IsNullOrEmpty(settingsGroup))
			{
				throw new ArgumentException($"{ModSettingFunctionName}: Parameter SettingsGroup expected string argument");
			}

			if (!settingsGroup.EqualsCaseInsensitive("world") && !settingsGroup.EqualsCaseInsensitive("global"))
			{
				throw new ArgumentException($"{ModSettingFunctionName}: Parameter SettingsGroup expected to be either 'Global or World'");
			}

			string settingName = args[2].Trim();
			if (string.IsNullOrEmpty(settingName))
			{
				throw new ArgumentException($"{ModSettingFunctionName}: Parameter SettingName expected string argument");
			}

			IGearsMod gearsMod = GearsSettingsManager.GetGearsMod(modName);
			if (gearsMod == null)
			{
				throw new ArgumentException($"{ModSettingFunctionName}: mod {modName} could not be found");
			}
			
			string[] names = settingName.Split('.');

			// The group is compared ignoring case. For world, CurrentValue is read from the
			// returned setting; for global, XmlPatchingUtil supplies the value directly.
			if (settingsGroup.EqualsCaseInsensitive("world"))
			{
				return XmlPatchingUtil.GetWorldSetting(gearsMod, names).CurrentValue;
			}

			return XmlPatchingUtil.GetGlobalSettingValue(gearsMod, names);
		}
	}
}
