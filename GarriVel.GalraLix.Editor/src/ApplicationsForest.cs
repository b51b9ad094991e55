/*
 * Builds a flat, bindable list of launchable programs from one directory tree: folder nodes first,
 * then program files directly under the root. PopulateForestFrom can be called on several roots. A
 * folder whose name matches an existing top-level node has its contents merged into that node
 * instead of being added again. Files are kept only if they are .exe files or shortcuts that
 * resolve to an existing .exe with no arguments.
 */
using System.Collections.ObjectModel;
using System.IO;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    public class ApplicationsForest : ObservableCollection<ApplicationTreeNode>
    {
        /// <summary>
        /// Compares names by lowercasing both sides and returns the first match, or null when none
        /// matches. A null name throws.
        /// </summary>
        public ApplicationTreeNode this[string name]
        {
            get
            {
                foreach (var node in this)
                {
                    if (node.Name.ToLower() == name.ToLower())
                    {
                        return node;
                    }
                }

                return null;
            }
        }

        public void PopulateForestFrom(string initialPath)
        {
            PopulateFolders(initialPath);
            PopulateFiles(initialPath);
        }

        private void PopulateFiles(string initialPath)
        {
            // Only files directly in this folder are listed. Subfolders are handled by
            // PopulateFolders.
            string[] files = Directory.GetFiles(initialPath);
            foreach (string file in files)
            {
                // only programs
                if (Path.GetExtension(file) != ".exe" && Path.GetExtension(file) != ".lnk")
                {
                    continue;
                }

                // Both plain .exe files and .lnk shortcuts go through ShellLink, and the program
                // path is taken from its Target.
                var shellLink = new ShellLink(file);
                var programPath = shellLink.Target;

                // Matching is a case-insensitive substring search, so any target path that
                // contains either fragment anywhere is skipped.
                if (programPath.IndexOf(@"\installer\{", System.StringComparison.OrdinalIgnoreCase) != -1 || programPath.IndexOf("iexplore.exe", System.StringComparison.OrdinalIgnoreCase) != -1)
                {
                    continue;
                }

                // Targets that are missing, are not ".exe", or carry command-line arguments are
                // dropped. The extension check is case-sensitive, so ".EXE" does not pass.
                if (!File.Exists(programPath) || Path.GetExtension(programPath) != ".exe" || shellLink.Arguments != string.Empty)
                {
                    continue;
                }
                    
                // The node is named after the target, not the shortcut. A shortcut "Editor.lnk"
                // pointing to "C:\p\ed.exe" yields the name "ed". Duplicate file names are not
                // checked.
                Add(new ApplicationTreeNode(ApplictionTreeNodeType.File, Path.GetFileNameWithoutExtension(programPath), programPath));
            }
        }

        private void PopulateFolders(string initialPath)
        {
            string[] folders = Directory.GetDirectories(initialPath);

            foreach (var folder in folders)
            {
                // The extension is stripped from the folder name, so a folder "Suite.v2" is looked
                // up and named as "Suite".
                string folderName = Path.GetFileNameWithoutExtension(folder);

                // This lookup goes through the case-insensitive indexer and can match any
                // top-level node already in the list.
                var appNode = this[folderName];
                if (appNode == null)
                {
                    appNode = new ApplicationTreeNode(ApplictionTreeNodeType.Folder, folderName, folder);
                    // A new folder is added only if its node has children right after
                    // construction, so folders that yield nothing are dropped.
                    if (appNode.Children.Count > 0)
                    {
                        Add(appNode);
                    }
                }
                else
                {
                    // An existing node with the same name has this folder's contents added under
                    // it.
                    appNode.PopulateChildren(folder);   
                }
            }
        }
    }
}
