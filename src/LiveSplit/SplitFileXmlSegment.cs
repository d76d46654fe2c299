/*
 * Describes one split segment for XML serialization. The defaults give a fresh segment empty name,
 * icon, best-time and history elements, plus one split time named "Personal Best".
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AutoSplitBuilder.LiveSplit
{
    public class SplitFileXmlSegment
    {
        public string Name { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public SplitFileXmlBestSegmentTime BestSegmentTime { get; set; } = new SplitFileXmlBestSegmentTime();
        public List<SplitFileXmlTime> SegmentHistory { get; set; } = new List<SplitFileXmlTime>();
        /// <summary>
        /// Each list entry is written as a SplitTime element, and its name goes into that element's
        /// name attribute.
        /// </summary>
        [XmlArrayItem("SplitTime")]
        public List<SplitFileXmlName> SplitTimes { get; set; } = new List<SplitFileXmlName>()
        { 
            new SplitFileXmlName("Personal Best")
        };
    }

    /// <summary>
    /// Has no members, so it always serializes as an empty element.
    /// </summary>
    public class SplitFileXmlBestSegmentTime
    {
    }

    public class SplitFileXmlTime
    {
    }

    public class SplitFileXmlName
    {
        [XmlAttribute]
        public string name { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when reading.
        /// </summary>
        public SplitFileXmlName()
        { 
        }
        public SplitFileXmlName(string newName)
        {
            name = newName;
        }
    }
}
