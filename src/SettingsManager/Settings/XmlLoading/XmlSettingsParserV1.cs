/*
 * Builds mod settings objects from XML. Global tabs are built from their Category children. Each
 * category's child elements become settings according to the element name: Binding, Selector,
 * Slider, Switch or Color for global settings, and Selector, Slider or Switch for world settings.
 * Any other element name yields null and is skipped. Every setting reads name, displayKey and
 * tooltipKey. Global value-holding settings also read a current value, while world settings read
 * only a default. Selectors and sliders then apply Property children that describe their allowed
 * values and display format.
 */
using System.Globalization;
using System.Xml.Linq;
using GearsAPI.Settings;
using GearsAPI.Settings.World;

namespace Gears.SettingsManager.Settings.XmlLoading
{
	/// <summary>
	/// The class has no fields, so one instance can parse any number of elements.
	/// </summary>
	internal class XmlSettingsParserV1 : IXmlSettingsParser
	{

		//Parses GlobalSettings

		#region GlobalSettings Parsing

		public GlobalModSettingsTab ParseGlobalTab(XElement element)
		{
			// interal Name - to reference in GearsMod settings collection
			string name = element.GetAttribute("name");
			// modTabName - the localization key used for display purposes 
			string modTabName = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");

			GlobalModSettingsTab modSettingsTab = new GlobalModSettingsTab(name, modTabName);
			modSettingsTab.TooltipKey = tooltipKey;

			// Only children named Category are read; any other child of the tab is ignored.
			foreach (XElement categoryElement in element.Elements("Category"))
			{
				GlobalModSettingsCategory modSettingsCategory = ParseGlobalCategory(categoryElement);

				if (modSettingsCategory != null)
				{
					modSettingsTab.AddCategory(modSettingsCategory);
				}
			}

			return modSettingsTab;
		}



		public GlobalModSettingsCategory ParseGlobalCategory(XElement element)
		{
			// interal Name - to reference in GearsMod settings collection
			string name = element.GetAttribute("name");
			// modCategoryName - the localization key used for display purposes 
			string modCategoryName = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");

			GlobalModSettingsCategory modSettingsCategory = new GlobalModSettingsCategory(name, modCategoryName);
			modSettingsCategory.TooltipKey = tooltipKey;

			// Unlike a tab, a category tries every child element as a setting, and elements whose
			// name matches no setting type produce null and are left out.
			foreach (XElement settingElement in element.Elements())
			{
				// The 'as' cast also drops any parsed setting that is not a GlobalModSetting.
				GlobalModSetting modSetting = ParseGlobalSetting(settingElement) as GlobalModSetting;

				if (modSetting != null)
				{
					modSettingsCategory.AddSetting(modSetting);
				}
			}

			return modSettingsCategory;
		}


		public ModSetting ParseGlobalSetting(XElement element)
		{
			ModSetting setting = null;

			// Matching is exact and case-sensitive on the local name, so an element named slider
			// is not recognised and yields null.
			switch (element.Name.LocalName)
			{
				case "Binding":
					setting = ParseControlSetting(element);
					break;
				case "Selector":
					setting = ParseSelectorSetting(element);
					break;
				case "Slider":
					setting = ParseSliderSetting(element);
					break;
				case "Switch":
					setting = ParseSwitchSetting(element);
					break;
				case "Color":
					setting = ParseColorSetting(element);
					break;
			}

			return setting;
		}

		#endregion //GlobalSettings Parsing

		#region WorldSettings Parsing


		public WorldModSettingsCategory ParseWorldCategory(XElement element)
		{
			// interal Name - to reference in GearsMod settings collection
			string name = element.GetAttribute("name");
			// modCategoryName - the localization key used for display purposes 
			string modCategoryName = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");

			WorldModSettingsCategory modSettingsCategory = new WorldModSettingsCategory(name, modCategoryName);
			modSettingsCategory.TooltipKey = tooltipKey;

			// Every child is tried, but the world switch below has no Binding or Color case, so
			// those elements come back null and are skipped.
			foreach (XElement settingElement in element.Elements())
			{
				// The 'as' cast also drops any parsed setting that is not a WorldModSetting.
				WorldModSetting modSetting = ParseWorldSetting(settingElement) as WorldModSetting;
				
				if (modSetting != null)
				{
					modSettingsCategory.AddSetting(modSetting);
				}
			}

			return modSettingsCategory;
		}

		public ModSetting ParseWorldSetting(XElement element)
		{
			ModSetting setting = null;

			// World settings recognise only three element names, again matched exactly and
			// case-sensitively.
			switch (element.Name.LocalName)
			{
				case "Selector":
					setting = ParseSelectorWorldSetting(element);
					break;
				case "Slider":
					setting = ParseSliderWorldSetting(element);
					break;
				case "Switch":
					setting = ParseSwitchWorldSetting(element);
					break;
			}

			return setting;
		}

		#endregion //WorldSettings Parsing

		//Parses both Local and Global ModSettings

		#region Control Setting Parsing

		private ModSetting ParseControlSetting(XElement element)
		{

			// A binding carries only its name keys; it reads no value attributes and no Property
			// children.
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");

			ControlBindingSetting setting = new ControlBindingSetting(name, displayKey);
			setting.TooltipKey = tooltipKey;
			return setting;
		}
		#endregion //Control Setting Parsing

		#region Setting Parsing



		private ModSetting ParseSelectorSetting(XElement element)
		{
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");

			SelectorSetting setting = new SelectorSetting(name, displayKey);
			setting.TooltipKey = tooltipKey;

			// value becomes the current selection and defaultValue the reset target. Both are
			// assigned as the raw attribute strings.
			string currentValue = element.GetAttribute("value");
			string defaultValue = element.GetAttribute("defaultValue");
			setting.CurrentValue = currentValue;
			setting.DefaultValue = defaultValue;



			string wrap = element.GetAttribute("wrap");
			// bool.TryParse accepts "true" or "false" in any case. A missing or different value
			// leaves Wrap false.
			if (bool.TryParse(wrap, out bool wrapValue))
			{
				setting.Wrap = wrapValue;
			}
			else
			{
				setting.Wrap = false;
			}

			// Property children are applied after the value fields and set the allowed values and
			// formatting.
			ParseSettingProperties(element, setting);

			return setting;
		}


		private ModSetting ParseSelectorWorldSetting(XElement element)
		{
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");

			SelectorWorldSetting setting = new SelectorWorldSetting(name, displayKey);
			setting.TooltipKey = tooltipKey;

			// World selectors read no value attribute; only the default comes from XML.
			string defaultValue = element.GetAttribute("defaultValue");
			setting.DefaultValue = defaultValue;



			string wrap = element.GetAttribute("wrap");
			if (bool.TryParse(wrap, out bool wrapValue))
			{
				setting.Wrap = wrapValue;
			}
			else
			{
				setting.Wrap = false;
			}

			ParseSettingProperties(element, setting);

			return setting;
		}

		private ModSetting ParseSliderSetting(XElement element)
		{
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");
			SliderSetting setting = new SliderSetting(name, displayKey);

			setting.TooltipKey = tooltipKey;

			string currentValue = element.GetAttribute("value");
			string defaultValue = element.GetAttribute("defaultValue");
			// Slider values are assigned as the raw attribute strings, just as for selectors.
			setting.CurrentValue = currentValue;
			setting.DefaultValue = defaultValue;

			ParseSettingProperties(element, setting);

			return setting;
		}


		private ModSetting ParseSliderWorldSetting(XElement element)
		{
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");
			SliderWorldSetting setting = new SliderWorldSetting(name, displayKey);

			setting.TooltipKey = tooltipKey;

			// As with the world selector, only the default is read, never a current value.
			string defaultValue = element.GetAttribute("defaultValue");
			setting.DefaultValue = defaultValue;

			ParseSettingProperties(element, setting);

			return setting;
		}


		private ModSetting ParseSwitchSetting(XElement element)
		{
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");
			SwitchSetting setting = new SwitchSetting(name, displayKey);

			setting.TooltipKey = tooltipKey;


			// current value -- use this for setting the value dynamically from the mods (e.g. changes in game configuration requires a change in a setting possibly from off -> on)
			// default value -- use to reset the setting for example (!omg reset command)
			// left and right value -- are what get set based upon whats selected.
			string currentValue = element.GetAttribute("value");
			string defaultValue = element.GetAttribute("defaultValue");
			string leftValue = element.GetAttribute("leftValue");
			string rightValue = element.GetAttribute("rightValue");

			setting.CurrentValue = currentValue;
			setting.DefaultValue = defaultValue;

			// Switches read no Property children; their two states come only from leftValue and
			// rightValue.
			setting.SetSwitchValues(leftValue, rightValue);

			return setting;
		}

		private ModSetting ParseSwitchWorldSetting(XElement element)
		{
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");
			SwitchWorldSetting setting = new SwitchWorldSetting(name, displayKey);

			setting.TooltipKey = tooltipKey;


			// default value -- use to reset the setting for example (!omg reset command)
			// left and right value -- are what get set based upon whats selected.
			string defaultValue = element.GetAttribute("defaultValue");
			string leftValue = element.GetAttribute("leftValue");
			string rightValue = element.GetAttribute("rightValue");

			setting.DefaultValue = defaultValue;

			// The world switch takes its two states the same way as the global switch, without a
			// current value.
			setting.SetSwitchValues(leftValue, rightValue);

			return setting;
		}

		private ModSetting ParseColorSetting(XElement element)
		{
			string name = element.GetAttribute("name");
			string displayKey = element.GetAttribute("displayKey");
			string tooltipKey = element.GetAttribute("tooltipKey");
			ColorSelectorSetting setting = new ColorSelectorSetting(name, displayKey);

			setting.TooltipKey = tooltipKey;

			string color = element.GetAttribute("color");
			string defaultColor = element.GetAttribute("defaultColor");

			// An empty or missing color attribute leaves CurrentColor as it was, while
			// defaultColor is parsed every time.
			if (!string.IsNullOrEmpty(color))
			{
				setting.CurrentColor = StringParsers.ParseColor32(color);
			}

			setting.DefaultColor = StringParsers.ParseColor32(defaultColor);

			return setting;
		}
		#endregion //Setting Parsing


		#region Shared Parsing

		/// <summary>
		/// Each Property child is handled according to its type attribute, and unknown types are
		/// ignored. Several Property elements of the same type call the setters again, in document
		/// order.
		/// </summary>
		private void ParseSettingProperties(XElement element, ModSetting setting)
		{
			foreach (XElement propertyElement in element.Elements("Property"))
			{
				string modValuesType = propertyElement.GetAttribute("type");

				switch (modValuesType)
				{
					// A failed int parse leaves 0, so a missing increment, minValue or maxValue is
					// passed on as 0.
					case "incrementalValuesInt":
					{
						int.TryParse(
							propertyElement.GetAttribute("increment"), out int increment);
						int.TryParse(
							propertyElement.GetAttribute("minValue"), out int minValue);
						int.TryParse(
							propertyElement.GetAttribute("maxValue"), out int maxValue);

						// The four 'is' checks are independent. The setting gets the call matching
						// its own type, and other setting types receive nothing.
						if (setting is SliderSetting)
						{
							SliderSetting slider = (SliderSetting)setting;
							slider.SetAllowedValues(increment, minValue, maxValue);
						}

						if (setting is SliderWorldSetting)
						{
							SliderWorldSetting sliderWorld = (SliderWorldSetting)setting;
							sliderWorld.SetAllowedValues(increment, minValue, maxValue);
						}

						if (setting is SelectorSetting)
						{
							SelectorSetting selector = (SelectorSetting)setting;
							selector.SetAllowedValues(increment, minValue, maxValue);
						}

						if (setting is SelectorWorldSetting)
						{
							SelectorWorldSetting selectorWorld = (SelectorWorldSetting)setting;
							selectorWorld.SetAllowedValues(increment, minValue, maxValue);
						}
					}

						break;
					case "incrementalValuesFloat":
					{
						string incrementString = propertyElement.GetAttribute("increment");
						string minValueString = propertyElement.GetAttribute("minValue");
						string maxValueString = propertyElement.GetAttribute("maxValue");

						// A trailing or embedded "%" divides by 100. For example "5%" gives 0.05,
						// while "5" gives 5.0. Parsing uses the standard culture, so the decimal
						// mark is a dot on every locale.
						float.TryParse(incrementString.Replace("%", ""), NumberStyles.Float, Utils.StandardCulture, out float increment);
						// The check looks at the original string, so only a value written with %
						// is divided. A failed parse gives 0 either way.
						if (incrementString.Contains("%"))
						{
							increment /= 100f;
						}

						float.TryParse(minValueString.Replace("%", ""), NumberStyles.Float, Utils.StandardCulture, out float minValue);
						if (minValueString.Contains("%"))
						{
							minValue /= 100f;
						}

						float.TryParse(maxValueString.Replace("%", ""), NumberStyles.Float, Utils.StandardCulture, out float maxValue);
						if (maxValueString.Contains("%"))
						{
							maxValue /= 100f;
						}

						// These calls use the float overloads of SetAllowedValues, with the same
						// per-type dispatch as the int case.
						if (setting is SliderSetting)
						{
							SliderSetting slider = (SliderSetting)setting;
							slider.SetAllowedValues(increment, minValue, maxValue);
						}

						if (setting is SliderWorldSetting)
						{
							SliderWorldSetting sliderWorld = (SliderWorldSetting)setting;
							sliderWorld.SetAllowedValues(increment, minValue, maxValue);
						}

						if (setting is SelectorSetting)
						{
							SelectorSetting selector = (SelectorSetting)setting;
							selector.SetAllowedValues(increment, minValue, maxValue);
						}

						if (setting is SelectorWorldSetting)
						{
							SelectorWorldSetting selectorWorld = (SelectorWorldSetting)setting;
							selectorWorld.SetAllowedValues(increment, minValue, maxValue);
						}
					}

						break;
					case "arrayValues":
					{
						// The allowedValues text is handed over whole as one string; any splitting
						// is done by the setting.
						string arrayString = propertyElement.GetAttribute("allowedValues");

						// An empty or missing list is skipped, leaving the setting's allowed
						// values untouched. Sliders never receive an array.
						if (!string.IsNullOrEmpty(arrayString))
						{
							if (setting is SelectorSetting)
							{
								SelectorSetting selectorInt = (SelectorSetting)setting;
								selectorInt.SetAllowedValues(arrayString);
							}

							if (setting is SelectorWorldSetting)
							{
								SelectorWorldSetting selectorWorld = (SelectorWorldSetting)setting;
								selectorWorld.SetAllowedValues(arrayString);
							}
						}
					}
						break;
					case "formatter":
					{
						string formatString = propertyElement.GetAttribute("formatString");

						// Only sliders, world sliders and selectors take a format string. A world
						// selector receives none here.
						if (!string.IsNullOrEmpty(formatString))
						{
							if (setting is SliderSetting)
							{
								SliderSetting slider = (SliderSetting)setting;
								slider.FormatterString = formatString;
							}

							if (setting is SliderWorldSetting)
							{
								SliderWorldSetting sliderWorld = (SliderWorldSetting)setting;
								sliderWorld.FormatterString = formatString;
							}

							if (setting is SelectorSetting)
							{
								SelectorSetting selector = (SelectorSetting)setting;
								selector.FormatterString = formatString;
							}
						}
					}
						break;
				}
			}
		}

		#endregion //Shared Parsing

	}
}
