using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GarriVel.GalraLix.Tools
{
    public delegate void DataModifiedEventHandler(bool force);

    /// <summary>
    /// The zones of a visualization; edits are announced through DataModified.
    /// </summary>
    public class Zones : ObservableCollection<Zone>
    {
        public event DataModifiedEventHandler DataModified;

        public Zone this[string name]
        {
            get { return this.FirstOrDefault(zone => zone.Name == name); }
        }

        public void SetDataModified(bool force)
        {
            if (DataModified != null) DataModified(force);
        }

        /// <summary>
        /// A handler that announces another collection's edits as edits of this one.
        /// </summary>
        public DataModifiedEventHandler GetDataModifiedHandler()
        {
            return SetDataModified;
        }

        public IEnumerable<Zone> GetSortedZonesByZoneID()
        {
            return this.OrderBy(zone => zone.ID).ToList();
        }

        public Zone GetZoneFromGroupName(string groupName)
        {
            return this.FirstOrDefault(zone => zone.GetGroupNames().Contains(groupName));
        }

        /// <summary>
        /// Copies of the zones with copies of their actions, for another visualization.
        /// </summary>
        public Zones CloneForReplication()
        {
            var zones = new Zones();
            foreach (var zone in this)
                zones.Add(zone.Clone());
            return zones;
        }
    }
}
