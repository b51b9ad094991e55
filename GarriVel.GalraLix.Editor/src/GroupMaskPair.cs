/*
 * Groups mask elements under a fixed name. The name is set once in the constructor, and callers
 * fill the mutable list returned by Masks.
 */
using System.Collections.Generic;
using System.Windows;

namespace GarriVel.GalraLix.Editor
{
    public class GroupMaskPair
    {
        private string _groupName = "";
        private List<FrameworkElement> _masks = new List<FrameworkElement>();

        public string GroupName
        {
            get { return _groupName; }
        }

        public List<FrameworkElement> Masks
        {
            get { return _masks; }
        }

        public GroupMaskPair(string groupName)
        {
            _groupName = groupName;
        }
    }
}
