/*
 * Describes the values a setting may take and how a format string shapes them, and lets each
 * description write itself onto an XML element. EmptyValues allows nothing and writes nothing.
 * ArrayValuesProperty holds a fixed list. The incremental properties generate every value from a
 * minimum to a maximum in fixed steps, passing each through an optional format string, and
 * FormatterProperty carries only a format string. Writers that check the element's type attribute
 * first clear all its attributes when that attribute names another kind.
 */
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;
using UnityEngine;

namespace Gears.SettingsManager.Settings
{
    internal class EmptyValues : IValuesSettingProperty
    {
        /// <summary>
        /// One shared zero-length array is returned on every call.
        /// </summary>
        private static readonly string[] allowedValues = new string[0];

        public string[] GetAllowedValues()
        {
            return allowedValues;
        }

        public XElement SaveToXml(XElement element)
        {
            return element;
        }
    }

    internal class ArrayValuesProperty : IValuesSettingProperty
    {
        private const string sepString = ",";
        private const char sepChar = ',';

        private readonly string[] allowedValues;

        public ArrayValuesProperty(string allowedValues)
        {
            // Splits on every comma with no trimming, so "low, high" yields "low" and " high". A
            // value that itself contains a comma cannot round-trip through SaveToXml.
            this.allowedValues = allowedValues.Split(sepChar);
        }

        public ArrayValuesProperty(string[] allowedValues)
        {
            this.allowedValues = allowedValues;
        }

        public string[] GetAllowedValues()
        {
            return allowedValues;
        }

        public XElement SaveToXml(XElement element)
        {
            if (element.GetAttribute("type") != "arrayValues")
            {
                element.RemoveAttributes();
            }

            element.AddAttribute("type", "arrayValues");
            // Joins with the same separator the string constructor splits on, so the saved list
            // reads back as the same entries.
            element.AddAttribute("allowedValues", string.Join(sepString, allowedValues));
            return element;
        }
    }

    internal abstract class IncrementalValuesProperty<T> : IValuesSettingProperty, IFormattableProperty where T : System.IFormattable
    {
        protected readonly T increment;

        public T Increment
        {
            get => increment;
        }

        protected readonly T minBounds;

        public T MinBounds
        {
            get => minBounds;
        }

        protected readonly T maxBounds;

        public T MaxBounds
        {
            get => maxBounds;
        }

        protected string formatterString;

        public string FormatterString
        {
            get => formatterString;
            set => formatterString = value;
        }

        public IncrementalValuesProperty(T increment, T minBounds, T maxBounds)
        {
            this.increment = increment;
            this.minBounds = minBounds;
            this.maxBounds = maxBounds;
        }

        public abstract string[] GetAllowedValues();

        public virtual XElement SaveToXml(XElement element)
        {
            if (element.GetAttribute("type") != "incrementalValues")
            {
                element.RemoveAttributes();
            }

            // Step and bounds are written with Utils.StandardCulture rather than the current
            // culture; the subclasses add their type attribute after this call.
            element.AddAttribute("increment", increment.ToString(null, Utils.StandardCulture));
            element.AddAttribute("minValue", minBounds.ToString(null, Utils.StandardCulture));
            element.AddAttribute("maxValue", maxBounds.ToString(null, Utils.StandardCulture));
            return element;
        }

        protected string FormatToString(T t)
        {
            // Without a format string the value uses its plain ToString, which follows the current
            // culture; with one, Utils.StandardCulture is used. Changing FormatterString affects
            // the next GetAllowedValues call.
            return string.IsNullOrEmpty(formatterString) ? t.ToString() : t.ToString(formatterString, Utils.StandardCulture);
        }
    }

    internal class IncrementalIntProperty : IncrementalValuesProperty<int>
    {
        public IncrementalIntProperty(int increment, int minBounds, int maxBounds) : base(increment, minBounds, maxBounds)
        {
        }

        public override string[] GetAllowedValues()
        {
            // Count is the number of whole steps plus one: increment 5 over 0..20 gives 5 values,
            // increment 4 over 0..11 gives 3.
            var allowedValues = new string[(maxBounds - minBounds) / increment + 1];
            int i = 0;
            // With increment 4 over 0..11, the loop writes "0", "4" and "8" and then stops at 12,
            // filling exactly the counted slots.
            for (int value = minBounds; value <= maxBounds; value = value + increment, i++)
            {
                allowedValues[i] = FormatToString(value);
            }

            return allowedValues;
        }

        public override XElement SaveToXml(XElement element)
        {
            base.SaveToXml(element);
            element.AddAttribute("type", "incrementalValuesInt");
            return element;
        }
    }

    internal class IncrementalFloatProperty : IncrementalValuesProperty<float>
    {
        public IncrementalFloatProperty(float increment, float minBounds, float maxBounds) : base(increment, minBounds, maxBounds)
        {
        }

        public override string[] GetAllowedValues()
        {
            // The step count is rounded because float division rarely gives a whole number. For
            // example, increment 0.3 over 0..1 gives 3.33, which rounds to 3, so there are 4
            // slots.
            var allowedValues = new string[Mathf.RoundToInt((maxBounds - minBounds) / increment) + 1];
            int i = 0;
            for (float value = minBounds; value <= maxBounds; value = value + increment, i++)
            {
                allowedValues[i] = FormatToString(value);
            }

            // Accumulated float steps may stop short of the maximum, so the last slot is forced to
            // the formatted maximum. In the 0..1 example, the loop writes values near 0, 0.3, 0.6
            // and 0.9, and the last one is then replaced by the formatted 1.
            if (allowedValues[allowedValues.Length - 1] != FormatToString(maxBounds))
            {
                allowedValues[allowedValues.Length - 1] = FormatToString(maxBounds);
            }

            return allowedValues;
        }

        public override XElement SaveToXml(XElement element)
        {
            base.SaveToXml(element);
            element.AddAttribute("type", "incrementalValuesFloat");
            return element;
        }
    }

    internal class FormatterProperty : IFormattableProperty
    {
        private string formatterString;

        public string FormatterString
        {
            get => formatterString;
            set => formatterString = value;
        }

        public FormatterProperty(string formatterString)
        {
            this.formatterString = formatterString;
        }

        /// <summary>
        /// Carries no allowed values, only the format string, written under type "formatter".
        /// </summary>
        public XElement SaveToXml(XElement element)
        {
            if (element.GetAttribute("type") != "formatter")
            {
                element.RemoveAttributes();
            }

            element.AddAttribute("type", "formatter");
            element.AddAttribute("formatString", formatterString);
            return element;
        }
    }
}
