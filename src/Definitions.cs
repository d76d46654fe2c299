using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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
    }
}
