using System.Collections.Generic;
using System.Linq;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A group of LEDs lit together; its name is the group ID, as the model layout names groups.
    /// </summary>
    public class GroupLeds
    {
        public GroupLeds(string name)
        {
            Name = name;
            Leds = new List<Led>();
        }

        public string Name { get; private set; }

        public int GroupID { get; private set; }

        public List<Led> Leds { get; private set; }

        public bool LoadFromDataset(ThemeDataset themeDataset, int groupID)
        {
            var group = themeDataset.Groups.FindByGroupID(groupID);
            if (group == null)
                return false;
            GroupID = groupID;
            Name = groupID.ToString();
            Leds = group.GetLedsRows().Select(row => new Led(row.IsNameNull() ? "" : row.Name, row.LedID, row.IsDescriptionNull() ? "" : row.Description)).ToList();
            return true;
        }

        public bool IsEmpty()
        {
            return Leds.Count == 0;
        }
    }
}
