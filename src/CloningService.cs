/*
 * Makes deep copies by round-tripping an object through serialization: JsonClone goes through JSON
 * text, and Clone through an in-memory XML stream.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AutoSplitBuilder
{
    public static class CloningService
    {
        public static T JsonClone<T>(this T source)
        {
            if (source == null)
                return default;

            // Replace makes deserialization build new collections instead of adding to ones a
            // constructor already filled, so default items are not doubled.
            var deserializeSettings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            // Reference loops are skipped rather than thrown, so a member that points back into
            // the graph is missing from the copy.
            var serializeSettings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            var serialized = JsonConvert.SerializeObject(source, serializeSettings);

            return JsonConvert.DeserializeObject<T>(serialized, deserializeSettings);
        }

        public static T Clone<T>(this T source)
        {
            if (source == null)
                return default;

            // Only what XmlSerializer writes survives, so XmlIgnore members come back at their
            // constructor defaults.
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                // The writer is disposed before the rewind so all XML is flushed into the stream
                // before it is read back.
                using (var writer = XmlWriter.Create(stream))
                    serializer.Serialize(writer, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
