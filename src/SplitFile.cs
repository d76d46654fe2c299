/*
 * Describes one output split file: its names and a tree of splits, sections and groups. The
 * expected order is ResolveCollection, then BuildSubsplitsData, then EnumerateSplits.
 * ResolveCollection fills in references and enabled states and can remove items that moved
 * elsewhere. BuildSubsplitsData sets subsplit and section-ender names, and EnumerateSplits
 * flattens the tree into plain splits.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AutoSplitBuilder.LiveSplit;
using Newtonsoft.Json;

namespace AutoSplitBuilder
{
    public class SplitFile
    {
        public string Name { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Optional, just used for nice log messages.
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// Optional, just used for nice log messages.
        /// </summary>
        public string CategoryName { get; set; }

        [XmlIgnore]
        public bool HasSections { get; set; }

        /// <summary>
        /// For Parsing: Splits, Sections, or Groups
        /// </summary>
        [XmlArrayItem(Type = typeof(Split), ElementName = "Split")]
        [XmlArrayItem(Type = typeof(Section), ElementName = "Section")]
        [XmlArrayItem(Type = typeof(Group), ElementName = "Group")]
        public List<SplitBase> Splits { get; set; }


        /// <summary>
        /// When the attribute is absent, the initializer leaves the file selected.
        /// </summary>
        [XmlAttribute]
        public bool Selected { get; set; } = true;


        public void BuildSubsplitsData()
        {
            foreach (var subsplit in Splits)
            {
                // Only sections return true here; splits and groups return false.
                if (subsplit.BuildSubsplitsData())
                    HasSections = true;
            }
        }

        /// <summary>
        /// Yields splits depth-first in document order. With requireEnabled set, disabled splits
        /// and whole disabled sections or groups are skipped.
        /// </summary>
        public IEnumerable<Split> EnumerateSplits(bool requireEnabled = false)
        {
            foreach (var split in Splits)
            {
                foreach (var x in split.EnumerateSplits(requireEnabled))
                    yield return x;
            }
        }



        public void ResolveCollection(Definition def, LiveSplit.Settings splitter = null)
        {
            for (int i = 0; i < Splits.Count; i++)
            {
                var split = Splits[i];
                if (split.ResolveCollection(def, splitter))
                {
                    // The i-- makes the loop re-check the item that shifted into the removed slot.
                    // For example, removing index 2 of 5 means the old index 3 is checked next as
                    // index 2.
                    Splits.RemoveAt(i--);
                }
            }
        }


    }
}
