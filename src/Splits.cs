using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AutoSplitBuilder.LiveSplit;
using Pidgin;

namespace AutoSplitBuilder
{
    [Serializable]
    public abstract class SplitBase
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute("Split")]
        public string SplitId { get; set; }

        [XmlAttribute("Group")]
        public string GroupId { get; set; }

        [XmlAttribute("Section")]
        public string SectionId { get; set; }

        [XmlAttribute("Setting")]
        public string SettingKey { get; set; }

        [XmlAttribute]
        public bool NextSection { get; set; }

        [XmlAttribute]
        public bool PreviousSection{ get; set; }

        [XmlIgnore]
        public string SubsplitName { get; set; }

        [XmlIgnore]
        public string SectionEnderName { get; set; }

        [XmlIgnore]
        public bool IsEnabled { get; set; }        
        

        [XmlIgnore]
        public bool IsSectionEnder { get; set; }

        [XmlText]
        public virtual string Name { get; set; }


        // Never set. As an element member it keeps this type's XML content complex, so that
        // XmlSerializer lets Section and Group add their Splits elements beside the XmlText Name.
        public object _dummy;
        public abstract bool BuildSubsplitsData();
        public abstract bool BuildSubsplitsData(Section section);
        public abstract IEnumerable<Split> EnumerateSplits(bool requireEnabled = false);
        /// <summary>
        /// Returns true when this item was moved elsewhere and must be removed from its current
        /// list by the caller.
        /// </summary>
        public virtual bool ResolveCollection(Definition def, LiveSplit.Settings splitter = null)
        {

            // The flag is cleared so the item is not queued again when the receiving section
            // resolves it.
            if (NextSection)
            {
                def.SplitsForNextSection.Add(this);
                NextSection = false;
                return true;
            }
            if(PreviousSection)
            {
                PreviousSection = false;
                // With no section resolved yet, the item stays where it is and is resolved in
                // place.
                if(def.LatestResolvedSection != null)
                {
                    def.LatestResolvedSection.Splits.Add(this);
                    return true;
                }
            }

            // A section reference takes priority over a group; the split reference is applied
            // after both and fills only what is still null.
            if (SectionId != null && def.SectionsDictionary.ContainsKey(SectionId))
            {
                InheritFrom(def.SectionsDictionary[SectionId]);
            }
            else if (GroupId != null && def.GroupsDictionary.ContainsKey(GroupId))
            {
                InheritFrom(def.GroupsDictionary[GroupId]);
            }

            if (SplitId != null && def.SplitNamesDictionary.ContainsKey(SplitId))
            {
                InheritFrom(def.SplitNamesDictionary[SplitId]);
            }

            return false;
        }
        

        public void ResolveEnabled(LiveSplit.Settings splitter = null)
        {
            // Eval requires
            if (splitter != null)
            {
                if (SettingKey == null)
                {
                    IsEnabled = true;
                    return;
                }
                else
                {
                    // Unpack. We could delete these checks now with an upgrade script.
                    var setting = splitter.CustomSettings
                        .Where(x => x.Id.Equals(SettingKey))
                        .FirstOrDefault();

                    // Not a legacy setting, evaluate logic string.
                    if (setting == null)
                    {
                        // Strips all whitespace before parsing, so "a & b" and "a&b" parse the
                        // same way.
                        var requiresString = string.Join("", SettingKey.Split(null as char[], StringSplitOptions.RemoveEmptyEntries));

                        var result = SettingEnabledParser.Instance.Parse(requiresString);
                        // An expression that fails to parse aborts the whole resolve rather than
                        // picking a default.
                        if (!result.Success)
                            throw new Exception($"Requires attribute parse failed.");

                        IsEnabled = result.Value;
                        return;
                    }

                    IsEnabled = setting.ResolvedValue;
                    return;
                }             
            }
            
            // Without an autosplitter every item counts as enabled.
            IsEnabled = true;
        }

        public void ResolveName(Definition def)
        {
            if (SectionId != null && def.SectionsDictionary.ContainsKey(SectionId))
            {
                InheritFrom(def.SectionsDictionary[SectionId]);
            }
            else if (GroupId != null && def.GroupsDictionary.ContainsKey(GroupId))
            {
                InheritFrom(def.GroupsDictionary[GroupId]);
            }

            if (SplitId != null && def.SplitNamesDictionary.ContainsKey(SplitId))
            {
                InheritFrom(def.SplitNamesDictionary[SplitId]);
            }
        }

        /// <summary>
        /// Only fills gaps: a setting or name already given locally wins over the referenced one.
        /// </summary>
        public void InheritFrom(SplitBase split)
        {
            if (SettingKey == null)
                SettingKey = split.SettingKey;

            if (Name == null)
                Name = split.Name;
        }


    }

    [Serializable]
    public class Split : SplitBase
    {
        public override bool BuildSubsplitsData()
        {
            // Subsplit display names carry a leading dash, e.g. "Boss" becomes "-Boss".
            SubsplitName = "-" + Name;
            return false;
        }
        public override bool BuildSubsplitsData(Section section)
        {
            BuildSubsplitsData();
            // Split order matters: the last enabled split seen becomes the section ender.
            if (IsEnabled)
                section.LastEnabledSplit = this;

            return false; // False because this should not cause an IsSubsplit
        }
        public override IEnumerable<Split> EnumerateSplits(bool requireEnabled = false)
        {
            if (!requireEnabled || IsEnabled)
            {
                yield return this;
            }
        }
        public override bool ResolveCollection(Definition def, LiveSplit.Settings splitter = null)
        {
            // A referenced library split's Setting decides whether this split is enabled.
            ResolveName(def);
            ResolveEnabled(splitter);

            return base.ResolveCollection(def, splitter);
        }

    }

    [Serializable]
    public class Section : SplitBase
    {
        [XmlArrayItem(Type = typeof(Split), ElementName = "Split")]
        [XmlArrayItem(Type = typeof(Section), ElementName = "Section")]
        [XmlArrayItem(Type = typeof(Group), ElementName = "Group")]
        public List<SplitBase> Splits { get; set; }

        [XmlElement("Name")]
        public string SectionName { get; set; }

        [XmlIgnore]
        public SplitBase LastEnabledSplit { get; set; }



        public override bool BuildSubsplitsData()
        {
            /// This could be calibrated to AutoSplitter rules, and easily update, 
            /// given their implementation details. Only Subsplit types can't be named.
            ///
            /// Subsplits (names): -A, -B, -C, -D, -E
            /// Ender(True Splits): {Example}SB, {Example}SC, {Example}SD, {Example}SE, SectionEnder

            foreach (var split in Splits)
            {
                split.BuildSubsplitsData(this);
                // With SectionName "Forest", a split "Boss" gets "{Forest}Boss"; with no
                // SectionName it is just "Boss".
                split.SectionEnderName = (SectionName == null) ? split.Name : "{" + SectionName + "}" + split.Name;
            }
            
            if(LastEnabledSplit != null)
            {
                LastEnabledSplit.IsSectionEnder = true;
            }

            return true;
        }

        /// <summary>
        /// Nested sections pass the outer section down, so the outermost section sets all ender
        /// names and its LastEnabledSplit, not the inner one.
        /// </summary>
        public override bool BuildSubsplitsData(Section section)
        {
            /// This could be calibrated to AutoSplitter rules, and easily update, 
            /// given their implementation details. Only Subsplit types can't be named.
            ///
            /// Subsplits (names): -A, -B, -C, -D, -E
            /// Ender(True Splits): {Example}SB, {Example}SC, {Example}SD, {Example}SE, SectionEnder

            // Running section data builders in all cases means sections within sections
            // wouldn't have the correct section enders for subsplits.
            // This solves such bugs, and ensures that the most inner section will produce
            // the correct results.

            // A disabled section is not written, so none of its splits may end the outer one.
            if (!IsEnabled)
                return true;

            foreach (var split in Splits)
            {
                split.BuildSubsplitsData(section);

                split.SectionEnderName = section.GetSectionEnderName(split);
            }

            return true;
        }

        public string GetSectionEnderName(SplitBase subsplit)
        {
            return (SectionName == null) ? subsplit.Name : "{" + SectionName + "}" + subsplit.Name;
        }

        public override IEnumerable<Split> EnumerateSplits(bool requireEnabled = false)
        {
            if (!requireEnabled || IsEnabled)
            {
                foreach (var subsplit in Splits)
                {
                    if (subsplit is Split)
                    {
                        if(!requireEnabled || subsplit.IsEnabled)
                            yield return subsplit as Split;
                    }
                    else
                    {
                        foreach (var x in subsplit.EnumerateSplits(requireEnabled))
                            yield return x;
                    }
                }
            }
        }
        public override bool ResolveCollection(Definition def, LiveSplit.Settings splitter = null)
        {
            if(SectionId != null && def.SectionsDictionary.ContainsKey(SectionId))
            {
                // The referenced section is copied so each use gets its own list; sharing it would
                // let one use's resolving change another.
                var clone = def.SectionsDictionary[SectionId].Clone();

                // Set name unless overriding
                if (SectionName == null)
                    SectionName = clone.SectionName;

                this.Splits = clone.Splits;
            }

            if(def.SplitsForNextSection.Count > 0)
            {
                // Queued NextSection items go at the front and are then resolved with the rest of
                // this section.
                Splits.InsertRange(0, def.SplitsForNextSection);
                def.SplitsForNextSection.Clear();
            }

            for (int i = 0; i < Splits.Count; i++)
            {
                var split = Splits[i];
                if (split.ResolveCollection(def, splitter))
                {
                    Splits.RemoveAt(i--);
                }                    
            }

            // Enablement is resolved before the base call, so it uses this section's own
            // SettingKey, not one inherited afterwards.
            ResolveEnabled(splitter);

            var moved = base.ResolveCollection(def, splitter);

            // Set after the children and the base call resolve, so a PreviousSection item inside
            // this section, or this section itself, still refers to the section before it.
            def.LatestResolvedSection = this;

            return moved;
        }

    }

    [Serializable]
    public class Group : SplitBase
    {
        [XmlArrayItem(Type = typeof(Split), ElementName = "Split")]
        [XmlArrayItem(Type = typeof(Section), ElementName = "Section")]
        [XmlArrayItem(Type = typeof(Group), ElementName = "Group")]
        public List<SplitBase> Splits { get; set; }

        public override bool BuildSubsplitsData()
        {
            foreach (var split in Splits)
            {
                split.BuildSubsplitsData();
            }
            return false;
        }
        public override bool BuildSubsplitsData(Section section)
        {
            // A disabled group is not written, so none of its splits may end the section.
            if (!IsEnabled)
                return false;

            foreach (var split in Splits)
            {
                split.BuildSubsplitsData(section);

                split.SectionEnderName = section.GetSectionEnderName(split);
            }
            return false;
        }
        public override IEnumerable<Split> EnumerateSplits(bool requireEnabled = false)
        {
            if (!requireEnabled || IsEnabled)
            {
                foreach (var subsplit in Splits)
                {
                    if (subsplit is Split)
                    {
                        if (!requireEnabled || subsplit.IsEnabled)
                            yield return subsplit as Split;
                    }
                    else
                    {
                        foreach (var x in subsplit.EnumerateSplits(requireEnabled))
                            yield return x;
                    }
                }
            }
        }

        public override bool ResolveCollection(Definition def, LiveSplit.Settings splitter = null)
        {
            if (GroupId != null && def.GroupsDictionary.ContainsKey(GroupId))
            {
                // Same copying as for sections; groups do not take part in NextSection or
                // PreviousSection moves.
                var clone = def.GroupsDictionary[GroupId].Clone();

                this.Splits = clone.Splits;
            }

            for (int i = 0; i < Splits.Count; i++)
            {
                var split = Splits[i];
                if (split.ResolveCollection(def, splitter))
                {
                    Splits.RemoveAt(i--);
                }
            }
            ResolveEnabled(splitter);

            return base.ResolveCollection(def, splitter);
        }

    }
}
