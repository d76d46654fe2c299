/*
 * Checks how custom settings are read from layouts and splits files, how a child setting resolves
 * against its parents, and how split Setting expressions evaluate. Layout and WriteTempFile are
 * shared with BuildTests, which builds split files from the same layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoSplitBuilder.LiveSplit;
using Xunit;

// SettingEnabledParser.Instance holds the settings of the latest resolve.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoSplitBuilder.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Only the autosplitter component holds CustomSettings, so LoadFromFile takes that
        /// component's Settings element; bosses is the one setting set to False.
        /// </summary>
        public const string Layout = @"<Layout version=""1.6.1""><Components>
  <Component><Path>LiveSplit.Timer.dll</Path><Settings><Version>1.5</Version></Settings></Component>
  <Component><Path>LiveSplit.ScriptableAutoSplit.dll</Path><Settings><Version>1.5</Version><CustomSettings>
    <Setting id=""bosses"" type=""bool"">False</Setting>
    <Setting id=""forest_boss"" type=""bool"">True</Setting>
    <Setting id=""keys"" type=""bool"">True</Setting>
    <Setting id=""extra"" type=""bool"">True</Setting>
  </CustomSettings></Settings></Component>
</Components></Layout>";

        public static string WriteTempFile(string name, string content)
        {
            // Each call gets a fresh temp subdirectory, so repeated names such as a.lsl don't
            // overwrite each other.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void ShippedDefinitionIsListedByName()
        {
            var definition = Assert.Single(Definitions.FromDirectory(Path.Combine(AppContext.BaseDirectory, "Definitions")));

            // The base name comes from the file name, while Example Game is the name read from
            // inside the file, the one MainWindow assigns as Name.
            Assert.Equal("Example", definition.BaseName);
            Assert.Equal("Example Game", DefinitionNameOnly.LoadFromFile(definition.FileName).Name);
        }

        [Fact]
        public void CustomSettingsAreReadFromLayoutsAndSplitsFiles()
        {
            var layout = Settings.LoadFromFile(WriteTempFile("a.lsl", Layout));
            Assert.Equal(new[] { "bosses", "forest_boss", "keys", "extra" }, layout.CustomSettings.Select(x => x.Id));
            // The stored value wins over the default; only a missing id falls back to it.
            Assert.False(layout.IsCustomSettingEnabled("bosses", true));
            Assert.True(layout.IsCustomSettingEnabled("keys", false));
            Assert.True(layout.IsCustomSettingEnabled("missing", true));

            var splits = Settings.LoadFromFile(WriteTempFile("a.lss",
                @"<Run version=""1.7.0""><AutoSplitterSettings><Version>1.5</Version><CustomSettings>
                    <Setting id=""keys"" type=""bool"">True</Setting>
                  </CustomSettings></AutoSplitterSettings></Run>"));
            Assert.True(splits.CustomSetting("keys").Value);

            // With no CustomSettings element there is no holder, so LoadFromFile returns null.
            Assert.Null(Settings.LoadFromFile(WriteTempFile("b.lss",
                @"<Run version=""1.7.0""><AutoSplitterSettings><Version>1.5</Version></AutoSplitterSettings></Run>")));
        }

        [Fact]
        public void ChildSettingIsOffWhenItsParentIsOff()
        {
            var settings = Settings.LoadFromFile(WriteTempFile("a.lsl", Layout));
            var definition = Definition.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "Definitions", "Example.SplitDef.xml"));

            definition.ResolveSplitFiles(settings);

            Assert.True(settings.CustomSetting("forest_boss").Value);
            // Its stored True is overridden because its linked definition has a parent that is
            // off.
            Assert.False(settings.CustomSetting("forest_boss").ResolvedValue);
            Assert.True(settings.CustomSetting("keys").ResolvedValue);
            // Not in the definition: its own value.
            Assert.True(settings.CustomSetting("extra").ResolvedValue);
        }

        [Fact]
        public void ExpressionsFollowPrecedenceAndParentheses()
        {
            var settings = new Settings
            {
                CustomSettings = new List<Setting>
                {
                    new Setting { Id = "t", Text = "True" },
                    new Setting { Id = "f", Text = "False" },
                }
            };
            // The singleton parser looks ids up in this cached dictionary, so it must hold t and f
            // before any expression is evaluated.
            SettingEnabledParser.Instance.CacheSettings(settings.CustomSettings);

            bool Enabled(string expression)
            {
                var split = new Split { SettingKey = expression };
                split.ResolveEnabled(settings);
                return split.IsEnabled;
            }

            // Traced: & binds tighter, so t | (f & f) is true; parentheses make (t|f)&f false; !
            // applies before &, so (!t)&f is false; !! chains back to t; an unknown id reads as
            // false.
            Assert.True(Enabled("t | f & f"));
            Assert.False(Enabled("(t|f)&f"));
            Assert.False(Enabled("!t&f"));
            Assert.True(Enabled("!(t&f)"));
            Assert.True(Enabled("!!t"));
            Assert.False(Enabled("unknown|f"));
            Assert.True(Enabled("f|!unknown"));

            // A trailing & or an unclosed parenthesis fails the parse, since the parser needs End
            // after the expression, and the failure surfaces as an Exception.
            Assert.Equal("Requires attribute parse failed.", Assert.Throws<Exception>(() => Enabled("t&")).Message);
            Assert.Throws<Exception>(() => Enabled("(t"));
        }
    }
}
