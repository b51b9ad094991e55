using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A visualization as the editor edits it: what it is for (kind, application), the board
    /// (device and model) and its zones.
    /// </summary>
    public class Visualization
    {
        public Visualization(int id, string name, VisualizationType type, string applicationName, int deviceID, string model)
        {
            Id = id;
            Name = name;
            Type = type;
            ApplicationName = applicationName;
            DeviceID = deviceID;
            Model = model;
            Zones = new Zones();
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public VisualizationType Type { get; private set; }
        public string ApplicationName { get; private set; }
        public int DeviceID { get; private set; }
        public string Model { get; private set; }
        public Zones Zones { get; private set; }

        /// <summary>
        /// A visualization without zones has nothing to show.
        /// </summary>
        public bool Hidden
        {
            get { return Zones.Count == 0; }
        }

        /// <summary>
        /// The AC and battery colours of the power-status actions.
        /// </summary>
        public void SetPowerStatusColors(Color acColor, Color dcColor)
        {
            foreach (var zone in Zones)
            {
                foreach (var action in zone.Actions.Where(x => x.Type == ActionEnum.PowerStatus || x.Type == ActionEnum.PlayPowerStatus || x.Type == ActionEnum.PPS_Pulse))
                {
                    action.Color1 = acColor;
                    action.Color2 = dcColor;
                }
            }
        }

        public List<string> GetGroupFromZone(string zoneName)
        {
            var zone = Zones[zoneName];
            return zone == null ? new List<string>() : zone.GetGroupNames();
        }
    }
}
