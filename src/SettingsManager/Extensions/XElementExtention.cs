/*
 * Adds an attribute to the element only when the value is not null; a null value adds no attribute
 * at all.
 */
using System.Xml.Linq;
using GearsAPI.Settings;
using HarmonyLib;

namespace Gears.SettingsManager.Extensions
{
	public static class XElementExtention
	{
		public static void AddAttribute(this XElement element, string attributeName, string value)
		{
			if (value == null)
			{
				return;
			}

			element.Add(new XAttribute(attributeName, value));
		}
		
	}
}
