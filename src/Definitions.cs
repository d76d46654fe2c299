using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoSplitBuilder.LiveSplit;

namespace AutoSplitBuilder
{
    public class Definitions
    {
        public static List<Definition> FromDirectory(string path)
        {
            var defs = new List<Definition>();
            // The extension match ignores case, so ".splitdef.xml" files are picked up too. Files
            // are only listed here; nothing is parsed until Load is called.
            var files = Directory.GetFiles(path).Where(x => x.EndsWith(Definition.Extension, StringComparison.InvariantCultureIgnoreCase));

            foreach (var file in files)
                defs.Add(new Definition(file));

            return defs;
        }

        /// <summary>
        /// Writes the selected split files of every checked definition beside the dropped LiveSplit
        /// layout or splits file, holding the splits its autosplitter settings enable, and returns
        /// a log line for each file written.
        /// </summary>
        public static List<string> BuildSplitFiles(IEnumerable<Definition> definitions, string droppedFile)
        {
            var log = new List<string>();
            var directory = Path.GetDirectoryName(Path.GetFullPath(droppedFile));

            foreach (var definition in definitions.Where(x => x.IsSelected))
            {
                // A fresh parse of both files each time: resolving changes the parsed objects and
                // links the settings to this definition's.
                var def = Definition.LoadFromFile(definition.FileName);
                def.ResolveSplitFiles(Settings.LoadFromFile(droppedFile));

                foreach (var splitFile in def.SplitFiles.Where(x => x.Selected))
                {
                    splitFile.BuildSubsplitsData();
                    var run = new SplitFileXml(splitFile.EnumerateSplits(requireEnabled: true));
                    var path = Path.Combine(directory, splitFile.FileName);
                    run.SaveToFile(path);

                    var title = string.Join(" - ", new[] { splitFile.Name, splitFile.GameName, splitFile.CategoryName }.Where(x => !string.IsNullOrEmpty(x)));
                    log.Add($"{title}: {run.Segments.Count} splits written to {path}");
                }
            }

            return log;
        }
    }
}
