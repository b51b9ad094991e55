/*
 * Groups hot-spot labels under a fixed name. The name is set once in the constructor, and callers
 * fill the mutable list returned by HotSpots.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace GarriVel.GalraLix.Editor
{
    public class GroupHotSpotPair
    {
        private string _groupName = "";
        private List<Label> _hotSpots = new List<Label>();

        public string GroupName
        {
            get { return _groupName; }
        }

        public List<Label> HotSpots
        {
            get { return _hotSpots; }
        }

        public GroupHotSpotPair(string groupName)
        {
            _groupName = groupName;
        }
    }
}
