/*
 * Links one group name to a list of WPF shape paths. The list starts empty and callers fill it
 * through the Paths getter, while the name is fixed by the constructor.
 */
using System.Collections.Generic;

namespace GarriVel.GalraLix.Editor
{
    public class GroupPathsPair
    {
        public string GroupName
        {
            get { return _groupName; }
        }

        public List<System.Windows.Shapes.Path> Paths
        {
            get { return _paths; }
        }

        //private data
        private string _groupName = "";
        private List<System.Windows.Shapes.Path> _paths = new List<System.Windows.Shapes.Path>();

        public GroupPathsPair(string groupName)
        {
            _groupName = groupName;
        }
    }
}
