using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.ModelResources
{
    /// <summary>
    /// One fan of a model: its rpm range, attributes, the sensor its curve follows and its speed
    /// settings.
    /// </summary>
    public class FanData
    {
        public FanID FanID { get; set; }
        public SensorID? AttachedToSensor { get; set; }
        public ushort MinimumRPM { get; set; }
        public ushort MaximumRPM { get; set; }
        public FanAttribute FanAttributes { get; set; }
        public FanSpeedSettings FanSpeedSettings { get; set; }

        /// <summary>
        /// Takes over the other fan's speed settings, as a copy.
        /// </summary>
        public void SetValues(FanData fan)
        {
            FanSpeedSettings = fan.FanSpeedSettings == null ? null : new FanSpeedSettings
            {
                FanSpeedMode = fan.FanSpeedSettings.FanSpeedMode,
                DefaultFixedRPMPerc = fan.FanSpeedSettings.DefaultFixedRPMPerc,
                InitialTemp = fan.FanSpeedSettings.InitialTemp,
                InitialRPMPerc = fan.FanSpeedSettings.InitialRPMPerc,
                MiddleTemp = fan.FanSpeedSettings.MiddleTemp,
                MiddleRPMPerc = fan.FanSpeedSettings.MiddleRPMPerc,
                FinalTemp = fan.FanSpeedSettings.FinalTemp,
                FinalRPMPerc = fan.FanSpeedSettings.FinalRPMPerc
            };
        }

        /// <summary>
        /// True when the other fan has the same speed settings.
        /// </summary>
        public bool EqualFanSetting(FanData fan)
        {
            if (fan == null || (FanSpeedSettings == null) != (fan.FanSpeedSettings == null))
                return false;
            if (FanSpeedSettings == null)
                return true;
            FanSpeedSettings a = FanSpeedSettings, b = fan.FanSpeedSettings;
            return a.FanSpeedMode == b.FanSpeedMode && a.DefaultFixedRPMPerc == b.DefaultFixedRPMPerc
                && a.InitialTemp == b.InitialTemp && a.InitialRPMPerc == b.InitialRPMPerc
                && a.MiddleTemp == b.MiddleTemp && a.MiddleRPMPerc == b.MiddleRPMPerc
                && a.FinalTemp == b.FinalTemp && a.FinalRPMPerc == b.FinalRPMPerc;
        }
    }
}
