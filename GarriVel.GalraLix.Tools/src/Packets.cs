using System.Collections.Generic;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// The zones of one board, in the order they are sent.
    /// </summary>
    public class Packets : List<PacketData>
    {
        /// <summary>
        /// Adds the LED to the zone named groupName; a name not in the list is ignored.
        /// </summary>
        public void AddLedToPackets(Led led, string groupName)
        {
            var packet = Find(x => x.GroupName == groupName);
            if (packet != null)
                packet.Leds.Add(led);
        }
    }
}
