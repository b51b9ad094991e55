using System;
using System.Collections.Generic;

namespace GarriVel.MasterIOBoard.Communication
{
    /// <summary>
    /// A light effect for one board: the reset it starts with, its tempo, whether it overrides the
    /// power state, and the command packets.
    /// </summary>
    [Serializable]
    public class VisualizationData
    {
        public ResetModifiers Modifiers { get; set; }
        public int Tempo { get; set; }
        public bool OverridePowerStatus { get; set; }
        public List<byte[]> Commands { get; set; }
    }
}
