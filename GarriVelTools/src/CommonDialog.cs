using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace GarriVel.Tools
{
    /// <summary>
    /// One file type of a file dialog: its description and its pattern, such as "*.exe".
    /// </summary>
    public class FilterEntry
    {
        public FilterEntry(string description, string pattern)
        {
            Description = description;
            Pattern = pattern;
        }

        public string Description { get; private set; }
        public string Pattern { get; private set; }
    }

    /// <summary>
    /// The open and save file dialogs; FileName is both the proposed and the chosen file.
    /// </summary>
    public class CommonDialog
    {
        public CommonDialog()
        {
            Filter = new List<FilterEntry>();
        }

        public List<FilterEntry> Filter { get; private set; }
        public string DefaultExtension { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }

        public bool? ShowOpen(Window owner)
        {
            return Show(new OpenFileDialog(), owner);
        }

        public bool? ShowSave(Window owner)
        {
            return Show(new SaveFileDialog(), owner);
        }

        /// <summary>
        /// True when the user chose a file, which FileName then holds.
        /// </summary>
        private bool? Show(FileDialog dialog, Window owner)
        {
            dialog.DefaultExt = DefaultExtension;
            dialog.InitialDirectory = InitialDirectory;
            dialog.FileName = FileName;
            dialog.Filter = string.Join("|", Filter.Select(f => f.Description + "|" + f.Pattern).ToArray());
            bool? result = dialog.ShowDialog(owner);
            if (result == true)
                FileName = dialog.FileName;
            return result;
        }
    }
}
