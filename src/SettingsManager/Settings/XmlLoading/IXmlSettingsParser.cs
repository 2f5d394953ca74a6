using System.Xml.Linq;

namespace Gears.SettingsManager.Settings.XmlLoading
{
    /// <summary>
    /// Represents an interface for parsing settings from an XML file.
    /// </summary>
    public interface IXmlSettingsParser
    {
        /// <summary>
        /// Global tabs hold categories, which hold settings; world settings have categories and
        /// settings but no tab level.
        /// </summary>
        GlobalModSettingsTab ParseGlobalTab(XElement node);
        GlobalModSettingsCategory ParseGlobalCategory(XElement node);
        ModSetting ParseGlobalSetting(XElement node);
        WorldModSettingsCategory ParseWorldCategory(XElement node);
        ModSetting ParseWorldSetting(XElement node);
    }
}
