using System.Collections.ObjectModel;
using System.IO;

namespace GarriVel.GalraLix.Editor
{
    public enum ApplictionTreeNodeType { Folder, File, Leaf }

    /// <summary>
    /// A program of the start menu (or one browsed to), or a start-menu folder holding some.
    /// </summary>
    public class ApplicationTreeNode
    {
        public ApplicationTreeNode(ApplictionTreeNodeType type, string name, string path)
        {
            Type = type;
            Name = name;
            Path = path;
            Children = new ApplicationsForest();
            if (type == ApplictionTreeNodeType.Folder)
                PopulateChildren(path);
        }

        public ApplictionTreeNodeType Type { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The program's file, or the folder's path.
        /// </summary>
        public string Path { get; private set; }

        public ApplicationsForest Children { get; private set; }

        public void PopulateChildren(string folder)
        {
            if (Directory.Exists(folder))
                Children.PopulateForestFrom(folder);
        }
    }
}
