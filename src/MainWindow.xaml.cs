/*
 * Loads the definitions found in the Definitions folder beside the program into the list, then
 * turns each dropped file into log lines. Window_Drop hands the dropped paths to HandleFileDrop,
 * which runs Definitions.BuildSplitFiles against the whole definitions list once per file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace AutoSplitBuilder
{
    public partial class MainWindow : Window
    {
        private readonly List<Definition> definitions;

        public MainWindow()
        {
            InitializeComponent();

            definitions = Definitions.FromDirectory(Path.Combine(AppContext.BaseDirectory, "Definitions"));
            // Names are filled in from each definition's own file before the list is bound.
            foreach (var definition in definitions)
                definition.Name = DefinitionNameOnly.LoadFromFile(definition.FileName).Name;
            DefinitionsList.ItemsSource = definitions;
        }

        public void HandleFileDrop(string[] files)
        {
            foreach (var file in files)
            {
                foreach (var line in Definitions.BuildSplitFiles(definitions, file))
                    LogBox.AppendText(line + Environment.NewLine);
            }
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            HandleFileDrop((string[])e.Data.GetData(DataFormats.FileDrop));
        }
    }
}
