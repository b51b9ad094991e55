using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.ModelResources
{
    /// <summary>
    /// A model's cooling: its configuration (ThermalConfiguration names separated by spaces), its
    /// sensors and its fans.
    /// </summary>
    public class ThermalConfigurationData
    {
        public string Configuration { get; set; }
        public List<SensorID> Sensors { get; set; }
        public List<FanData> Fans { get; set; }
    }
}
