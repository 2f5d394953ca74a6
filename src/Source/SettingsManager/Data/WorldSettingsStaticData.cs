/*
 * Holds the world settings as both a parsed XmlFile and its deflate-compressed bytes, building
 * either form from the other. Each factory method replaces the shared static Instance, so the most
 * recent call decides what it refers to.
 */
using System.IO;
using Noemax.GZip;

namespace Gears.Source.SettingsManager.Data
{
    public class WorldSettingsStaticData
    {
        /// <summary>
        /// Reassigned by both factory methods, so readers always get the object built last.
        /// </summary>
        public static WorldSettingsStaticData Instance;
        public byte[] WorldSettingsCompressedData { get; private set; }

        public XmlFile WorldSettingsXml { get; private set; }

        /// <summary>
        /// Keeps the given bytes unchanged and parses the XML by reading them through a deflate
        /// decompressor.
        /// </summary>
        private WorldSettingsStaticData(byte[] compressedData)
        {
            WorldSettingsCompressedData = compressedData;
            using (MemoryStream ms = new MemoryStream(compressedData))
            {
                using (var stream = new DeflateInputStream(ms))
                {
                    WorldSettingsXml = new XmlFile(stream);
                }
            }
        }
        /// <summary>
        /// Serializes the XML through a deflate compressor into a memory buffer and keeps a copy of
        /// those bytes.
        /// </summary>
        private WorldSettingsStaticData(XmlFile worldSettingsXml)
        {
            WorldSettingsXml = worldSettingsXml;
            using (MemoryStream ms = new MemoryStream())
            {
                using (var stream = new DeflateOutputStream(ms, 3))
                {
                    ms.SetLength(0);
                    worldSettingsXml.SerializeToStream(stream, true, null);
                    stream.Restart();

                    // The bytes are copied out only after Restart has run on the compressing
                    // stream.
                    WorldSettingsCompressedData = ms.ToArray();
                    ms.SetLength(0);
                }
            }
        }
        public static WorldSettingsStaticData FromXmlFile(XmlFile xmlFile)
        {
            Instance = new WorldSettingsStaticData(xmlFile);
            return Instance;
        }

        public static WorldSettingsStaticData FromCompressedData(byte[] compressedData)
        {
            Instance = new WorldSettingsStaticData(compressedData);
            return Instance;
        }

    }
}
