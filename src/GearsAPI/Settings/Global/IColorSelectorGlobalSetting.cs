/*
 * A global setting whose value is a colour instead of text, along with its default colour.
 */
using UnityEngine;

namespace GearsAPI.Settings.Global
{
    public interface IColorSelectorGlobalSetting : IGlobalModSetting
    {
        Color CurrentColor { get; set; }
        Color DefaultColor { get; set; }
    }
}
