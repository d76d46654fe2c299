/*
 * Checks that dropping a layout or splits file writes .lss files with the expected segment names.
 * Both tests select every loaded definition first; the second writes its own definition to a temp
 * folder and builds from it with a splits file lacking custom settings, then with the shared
 * layout.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace AutoSplitBuilder.Tests
{
    public class BuildTests
    {
        /// <summary>
        /// Reads each Run/Segments/Segment/Name in file order, the shape SplitFileXml writes.
        /// </summary>
        private static string[] SegmentNames(string path)
        {
            return XDocument.Load(path).Root.Element("Segments").Elements("Segment").Select(x => x.Element("Name").Value).ToArray();
        }

        [Fact]
        public void DroppedLayoutWritesTheEnabledSplitsNamedAsSubsplits()
        {
            var definitions = Definitions.FromDirectory(Path.Combine(AppContext.BaseDirectory, "Definitions"));
            definitions.ForEach(x => x.IsSelected = true);
            var layout = SettingsTests.WriteTempFile("layout.lsl", SettingsTests.Layout);

            var log = Definitions.BuildSplitFiles(definitions, layout);

            var written = Path.Combine(Path.GetDirectoryName(layout), "Example Game - Any%.lss");
            // Key is a subsplit, shown with a leading dash; Exit ends the Forest section, so it
            // carries the section name in braces; Ending lies outside every section and keeps its
            // name.
            Assert.Equal(new[] { "-Key", "{Forest}Exit", "Ending" }, SegmentNames(written));
            Assert.Equal($"Any% - Example Game - Any%: 3 splits written to {written}", Assert.Single(log));
        }

        [Fact]
        public void ReferencesAreCopiedAndMarkedSplitsMoveBetweenSections()
        {
            // Split A is gated on an id no settings file holds, U's group on bosses, and the
            // second split file is marked not selected.
            var folder = Path.GetDirectoryName(SettingsTests.WriteTempFile("Rules.SplitDef.xml", @"<Definition>
  <Name>Rules</Name><Settings /><Splits />
  <Sections>
    <Section Id=""s""><Name>S</Name><Splits><Split Setting=""unknown"">A</Split><Split>B</Split></Splits></Section>
  </Sections>
  <Groups>
    <Group Id=""g""><Splits><Split>G</Split></Splits></Group>
  </Groups>
  <SplitFiles>
    <SplitFile>
      <FileName>rules.lss</FileName>
      <Splits>
        <Split PreviousSection=""true"">First</Split>
        <Section Section=""s"" />
        <Split NextSection=""true"">Next</Split>
        <Section Section=""s"" />
        <Split PreviousSection=""true"">Previous</Split>
        <Section><Name>U</Name><Splits><Split>U</Split><Group Group=""g"" Setting=""bosses"" /></Splits></Section>
        <Section><Name>V</Name><Splits><Group Group=""g"" /></Splits></Section>
        <Section PreviousSection=""true""><Name>W</Name><Splits><Split>W</Split></Splits></Section>
        <Split>End</Split>
      </Splits>
    </SplitFile>
    <SplitFile Selected=""false""><FileName>skipped.lss</FileName><Splits><Split>X</Split></Splits></SplitFile>
  </SplitFiles>
</Definition>"));
            var definitions = Definitions.FromDirectory(folder);
            definitions.ForEach(x => x.IsSelected = true);
            // A splits file without custom settings: every split counts as enabled.
            var dropped = Path.Combine(folder, "dropped.lss");
            File.WriteAllText(dropped, @"<Run version=""1.7.0""><AutoSplitterSettings /></Run>");

            Definitions.BuildSplitFiles(definitions, dropped);
            var first = File.ReadAllText(Path.Combine(folder, "rules.lss"));
            // Building again over the existing rules.lss must write the same text.
            Definitions.BuildSplitFiles(definitions, dropped);

            // Next joins the following copy of S as a subsplit; Previous joins the copy before it
            // and ends it, turning B into a subsplit; W's section merges back into V, so W ends V
            // and G becomes its subsplit.
            Assert.Equal(new[] { "First", "-A", "{S}B", "-Next", "-A", "-B", "{S}Previous", "-U", "{U}G", "-G", "{V}W", "End" }, SegmentNames(Path.Combine(folder, "rules.lss")));
            Assert.Equal(first, File.ReadAllText(Path.Combine(folder, "rules.lss")));
            Assert.False(File.Exists(Path.Combine(folder, "skipped.lss")));

            // With the layout, A and U's group are off: U's own split ends the section.
            File.WriteAllText(Path.Combine(folder, "layout.lsl"), SettingsTests.Layout);
            Definitions.BuildSplitFiles(definitions, Path.Combine(folder, "layout.lsl"));
            // The layout lacks unknown, so A drops from both copies of S, and bosses is False
            // there.
            Assert.Equal(new[] { "First", "{S}B", "-Next", "-B", "{S}Previous", "{U}U", "-G", "{V}W", "End" }, SegmentNames(Path.Combine(folder, "rules.lss")));
        }
    }
}
