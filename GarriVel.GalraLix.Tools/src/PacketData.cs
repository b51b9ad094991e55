using System.Collections.Generic;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// One zone of a visualization on its way to a board: the LEDs it lights and its action
    /// sequence.
    /// </summary>
    public class PacketData
    {
        public string GroupName { get; private set; }
        public int ZoneID { get; private set; }
        public bool FixedZone { get; private set; }
        public bool Loop { get; private set; }
        public List<Led> Leds { get; private set; }
        public ThemeDataset.ActionsRow[] Actions { get; private set; }

        public PacketData(string groupName, int zoneID, bool fixedZone)
        {
            GroupName = groupName;
            ZoneID = zoneID;
            FixedZone = fixedZone;
            Leds = new List<Led>();
            Actions = new ThemeDataset.ActionsRow[0];
        }

        /// <summary>
        /// Mask with bit LedID set for every LED of the zone.
        /// </summary>
        public uint LedMask
        {
            get
            {
                uint mask = 0;
                Leds.ForEach(led => mask |= 1u << led.LedID);
                return mask;
            }
        }

        public void SetActions(ThemeDataset.ActionsRow[] actions, bool loop)
        {
            Actions = actions;
            Loop = loop;
        }
    }
}
