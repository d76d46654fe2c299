/*
 * Reads just the Name of a definition file without deserializing its splits, sections or settings.
 */
using System.IO;
using System.Xml.Serialization;

namespace AutoSplitBuilder
{
    public class DefinitionNameOnly
    {
        public string Name { get; set; }

        public static DefinitionNameOnly LoadFromFile(string filename)
        {
            return LoadFromXml(File.ReadAllText(filename));
        }

        public static DefinitionNameOnly LoadFromXml(string xmlContent)
        {
            // The root override lets this smaller type parse a document whose root element is
            // Definition; XmlSerializer ignores the other elements.
            var serializer = new XmlSerializer(typeof(DefinitionNameOnly), new XmlRootAttribute(nameof(Definition)));

            using (var reader = new StringReader(xmlContent))
            {
                return (DefinitionNameOnly)serializer.Deserialize(reader);
            }
        }

    }
}
