/*
 * Holds a split definition read from XML: a library of splits, sections, groups and settings, plus
 * the split files to produce. An instance made from a path stays empty until Load parses the file
 * afresh and takes over its content. LoadFromXml builds the Id lookup dictionaries right after
 * deserializing. ResolveSplitFiles resolves the settings against autosplitter values and then lets
 * each split file resolve its references. During that pass, SplitsForNextSection and
 * LatestResolvedSection carry state from one item to the next.
 */
using System.Collections.Generic;
using AutoSplitBuilder.LiveSplit;
using System.Xml.Serialization;
using System.IO;

namespace AutoSplitBuilder
{
    public class Definition
    {
        public string FileName { get; set; }
        public string BaseName { get; set; }
        public string Name { get; set; }

        [XmlIgnore]
        public List<SplitBase> SplitsForNextSection { get; set; } = new List<SplitBase>();

        public List<Split> Splits { get; set; }
        public List<SplitFile> SplitFiles { get; set; }

        public List<Section> Sections { get; set; }
        public List<Group> Groups { get; set; }

        [XmlArrayItem("Setting")]
        public List<DefinitionSetting> Settings { get; set; }


        // Deserialization populates this. Oh well.
        [XmlIgnore]
        public Dictionary<string, Split> SplitNamesDictionary { get; set; }

        [XmlIgnore]
        public Dictionary<string, Section> SectionsDictionary { get; set; }

        [XmlIgnore]
        public Dictionary<string, Group> GroupsDictionary { get; set; }

        [XmlIgnore]
        public bool IsSelected { get; set; }

        /// <summary>
        /// This is the most recently resolved section. Items flagged to go back to the previous
        /// section are appended to its Splits.
        /// </summary>
        [XmlIgnore]
        public Section LatestResolvedSection{ get; set; }

        public Definition(string file)
        {
            FileName = file;

            var filename = Path.GetFileName(file);
            // This strips the whole double extension, so "Game.SplitDef.xml" gives "Game". The
            // name must end with Extension; a shorter name makes Substring throw.
            BaseName = filename.Substring(0, filename.Length - Extension.Length);
        }

        public Definition()
        {
        }

        public void Load()
        {
            // This instance keeps its FileName, BaseName and IsSelected; only the parsed content
            // and lookups are replaced.
            var def = LoadFromFile(FileName);

            Name = def.Name;
            Splits = def.Splits;
            SplitFiles = def.SplitFiles;
            Sections = def.Sections;
            Groups = def.Groups;
            Settings = def.Settings;
            SplitNamesDictionary = def.SplitNamesDictionary;
            SectionsDictionary = def.SectionsDictionary;
            GroupsDictionary = def.GroupsDictionary;
        }



        public static Definition LoadFromFile(string filename)
        {
            return LoadFromXml(File.ReadAllText(filename));
        }

        public static Definition LoadFromXml(string xmlContent)
        {
            var serializer = new XmlSerializer(typeof(Definition));

            using (var reader = new StringReader(xmlContent))
            {
                var loaded = (Definition)serializer.Deserialize(reader);
                // The lookups are filled here and not by XmlSerializer. If an Id appears twice in
                // one list, Add throws and the load fails.
                loaded.BuildCachedData();
                return loaded;
            }
        }

        private void BuildCachedData()
        {
            SplitNamesDictionary = new Dictionary<string, Split>();
            foreach (var split in Splits)
                SplitNamesDictionary.Add(split.Id, split);

            SectionsDictionary = new Dictionary<string, Section>();
            foreach (var section in Sections)
                SectionsDictionary.Add(section.Id, section);

            GroupsDictionary = new Dictionary<string, Group>();
            foreach (var group in Groups)
                GroupsDictionary.Add(group.Id, group);
        }


        /// <summary>
        /// The same suffix both filters definition files and is cut off to form BaseName.
        /// </summary>
        public static string Extension = ".SplitDef.xml";



        /// <summary>
        /// Resolve setting values and the split references of all split files within this definition.
        /// </summary>
        /// <param name="autosplitter"></param>
        public void ResolveSplitFiles(LiveSplit.Settings autosplitter = null)
        {
            // Without an autosplitter, settings stay unresolved and every split resolves as
            // enabled.
            if (autosplitter != null)
            {
                foreach (var setting in Settings)
                    setting.ResolveValues(autosplitter);

                // The cache is filled before the split files resolve, because their
                // requires-expressions are parsed through this same parser instance.
                SettingEnabledParser.Instance.CacheSettings(autosplitter.CustomSettings);
            }

            foreach (var splitfile in SplitFiles)
            {
                splitfile.ResolveCollection(this, autosplitter);
            }
        }
    }
}
