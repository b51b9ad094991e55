using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.ModelResources
{
    /// <summary>
    /// How a user-controlled fan runs: a fixed percentage, or a curve through three
    /// (temperature in °C, percentage) points.
    /// </summary>
    public class FanSpeedSettings
    {
        public FanSpeedMode FanSpeedMode { get; set; }
        public int DefaultFixedRPMPerc { get; set; }
        public int InitialTemp { get; set; }
        public int InitialRPMPerc { get; set; }
        public int MiddleTemp { get; set; }
        public int MiddleRPMPerc { get; set; }
        public int FinalTemp { get; set; }
        public int FinalRPMPerc { get; set; }
    }
}
