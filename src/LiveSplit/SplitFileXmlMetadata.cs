/*
 * Supplies metadata for a LiveSplit-style split file. Every field starts with an empty or default
 * value, so a new object serializes to complete elements without further setup.
 */
using System.Xml.Serialization;

namespace AutoSplitBuilder.LiveSplit
{
    public class SplitFileXmlMetadata
    {
        public SplitFileXmlId Run { get; set; } = new SplitFileXmlId(string.Empty);
        public SplitFileXmlMetadataPlatform Platform { get; set; } = new SplitFileXmlMetadataPlatform();
        public string Region { get; set; } = string.Empty;
        public string Variables { get; set; } = string.Empty;
    }

    public class SplitFileXmlMetadataPlatform
    {
        /// <summary>
        /// The flag is stored as text rather than a bool, so it starts as "False" through
        /// bool.FalseString.
        /// </summary>
        [XmlAttribute]
        public string usesEmulator { get; set; } = bool.FalseString;
    }
}
