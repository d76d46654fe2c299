/*
 * Represents a tree of definition settings, each resolving to a boolean from the autosplitter
 * custom setting with the same Id. ResolveValues works top-down. It sets each child's Parent
 * before recursing, so the ancestor chain already exists when the child resolves.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using AutoSplitBuilder.LiveSplit;

namespace AutoSplitBuilder
{    
    public class DefinitionSetting
    {
        [XmlIgnore]
        public bool ResolvedValue;

        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("Setting")]
        public List<DefinitionSetting> Children { get; set; }

        [XmlIgnore]
        public DefinitionSetting Parent{ get; set; }

        [XmlIgnore]
        public List<DefinitionSetting> Parents
        {
            get{
                // The ancestors are listed nearest first, up to the root.
                var list = new List<DefinitionSetting>();

                var parent = Parent;
                while(parent != null)
                {
                    list.Add(parent);
                    parent = parent.Parent;
                }
                return list;
            }
        }

        public void ResolveValues(LiveSplit.Settings autosplitter)
        {
            var setting = autosplitter.CustomSetting(Id);
            if (setting == null)
            {
                // A setting missing from the autosplitter resolves to false, but its children are
                // still resolved below.
                ResolvedValue = false;
            }
            else
            {
                setting.Definition = this;
                // Get autosplitter value
                ResolvedValue = setting.Value;

                if(ResolvedValue)
                {
                    // Parents should be forced off
                    foreach(var parent in Parents)
                    {
                        // An enabled setting turns false if any ancestor is not enabled in the
                        // autosplitter, with a missing ancestor counting as off. For example, if
                        // parent A is off and child B is on, B resolves false.
                        if(!autosplitter.IsCustomSettingEnabled(parent.Id, false))
                        {
                            ResolvedValue = false;
                            break;
                        }
                    }
                }                
            }

            // Proliferate
            foreach(var child in Children)
            {
                // Parent must be assigned before the recursion because Parents is computed from
                // it.
                child.Parent = this;
                child.ResolveValues(autosplitter);
            }

        }
    }

}
