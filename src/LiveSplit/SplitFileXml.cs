using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AutoSplitBuilder.LiveSplit
{
    /// <summary>
    /// The root of a LiveSplit splits file (.lss), holding one segment a split.
    /// </summary>
    [XmlRoot("Run")]
    public class SplitFileXml
    {
        [XmlAttribute]
        public string version { get; set; } = "1.7.0";
        public string GameIcon { get; set; } = string.Empty;
        public string GameName { get; set; } = string.Empty;
        public string CategoryName { get; set; } = string.Empty;
        public SplitFileXmlMetadata Metadata { get; set; } = new SplitFileXmlMetadata();
        public string Offset { get; set; } = "00:00:00";
        public int AttemptCount { get; set; }
        public string AttemptHistory { get; set; } = string.Empty;
        [XmlArrayItem("Segment")]
        public List<SplitFileXmlSegment> Segments { get; set; } = new List<SplitFileXmlSegment>();

        public SplitFileXml()
        {
        }

        /// <summary>
        /// Names follow LiveSplit's subsplits: a section ender carries the section's name, other
        /// splits inside a section are subsplits, and a split outside every section keeps its name.
        /// </summary>
        public SplitFileXml(IEnumerable<Split> splits)
        {
            foreach (var split in splits)
            {
                var name = split.IsSectionEnder ? split.SectionEnderName
                    : split.SectionEnderName != null ? split.SubsplitName
                    : split.Name;
                Segments.Add(new SplitFileXmlSegment { Name = name });
            }
        }

        public void SaveToFile(string filename)
        {
            var serializer = new XmlSerializer(typeof(SplitFileXml));
            using (var stream = File.Create(filename))
                serializer.Serialize(stream, this);
        }
    }
}
