using System.Xml.Linq;

namespace Gears.SettingsManager.Settings
{
    /// <summary>
    /// A setting property that can be saved to an XML element.
    /// </summary>
    internal interface ISettingProperty
    {
        /// <summary>
        /// Saves the setting property to an XML element.
        /// </summary>
        XElement SaveToXml(XElement element);
    }
}
