/*
 * Holds one id value, which XmlSerializer writes as an attribute on the element that contains it.
 */
using System.Xml.Serialization;

namespace AutoSplitBuilder.LiveSplit
{
    public class SplitFileXmlId
    {
        [XmlAttribute]
        public string id { get; set; }

        public SplitFileXmlId()
        {
        }
        public SplitFileXmlId(string newId)
        {
            id = newId;
        }
    }
}
