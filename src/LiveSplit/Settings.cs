using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AutoSplitBuilder.LiveSplit
{
    /// <summary>
    /// The autosplitter settings held in a LiveSplit file: the element that holds CustomSettings,
    /// a layout component's Settings or a splits file's AutoSplitterSettings.
    /// </summary>
    public class Settings
    {
        public List<Setting> CustomSettings { get; set; }

        public Setting CustomSetting(string id)
        {
            return CustomSettings.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// The setting's own value, ignoring its parents; the default when the id is missing.
        /// </summary>
        public bool IsCustomSettingEnabled(string id, bool defaultValue)
        {
            var setting = CustomSetting(id);
            return setting == null ? defaultValue : setting.Value;
        }

        /// <summary>
        /// Reads a layout (.lsl) or splits file (.lss); null when it has no custom settings.
        /// </summary>
        public static Settings LoadFromFile(string filename)
        {
            var holder = XDocument.Load(filename).Descendants(nameof(CustomSettings)).FirstOrDefault()?.Parent;
            if (holder == null)
                return null;

            var serializer = new XmlSerializer(typeof(Settings), new XmlRootAttribute(holder.Name.LocalName));
            using (var reader = holder.CreateReader())
                return (Settings)serializer.Deserialize(reader);
        }
    }

    public class Setting
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        /// Kept as text, since LiveSplit writes "True" and "False", which XmlSerializer's bool
        /// does not read.
        /// </summary>
        [XmlText]
        public string Text { get; set; }

        [XmlIgnore]
        public bool Value => bool.Parse(Text);

        /// <summary>
        /// Linked by DefinitionSetting.ResolveValues when the definition knows this id.
        /// </summary>
        [XmlIgnore]
        public DefinitionSetting Definition { get; set; }

        /// <summary>
        /// A linked definition setting turns this off when one of its parents is off.
        /// </summary>
        [XmlIgnore]
        public bool ResolvedValue => Definition?.ResolvedValue ?? Value;
    }
}
