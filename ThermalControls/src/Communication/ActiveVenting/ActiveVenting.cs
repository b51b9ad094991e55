namespace GarriVel.ThermalControls.Communication.ActiveVenting
{
    /// <summary>
    /// Vents held at one position (a VentsPosition value) instead of following the trigger.
    /// </summary>
    public interface ActiveVentingFixedPosition
    {
        bool ShouldBeFixed { get; set; }
        int Position { get; set; }
    }

    /// <summary>
    /// Whether vents open and fans spin up when the machine powers on.
    /// </summary>
    public interface ActiveVentingPowerOnBehavior
    {
        bool ShouldFlareUpVentsAndFans { get; set; }
    }

    /// <summary>
    /// Vents open once the named fan passes the trigger point, a percentage of its rpm range.
    /// </summary>
    public interface ActiveVentingUseFanSpeed
    {
        bool ShouldMonitorFanSpeed { get; set; }
        string Fan { get; set; }
        int PercentageTriggerPoint { get; set; }
        ushort MinimumRPM { get; set; }
        ushort MaximumRPM { get; set; }
        ushort RPMTriggerPoint { get; set; }
    }

    public class ActiveVentingFixedPositionClass : ActiveVentingFixedPosition
    {
        public bool ShouldBeFixed { get; set; }
        public int Position { get; set; }
    }

    public class ActiveVentingPowerOnBehaviorClass : ActiveVentingPowerOnBehavior
    {
        public bool ShouldFlareUpVentsAndFans { get; set; }
    }

    public class ActiveVentingUseFanSpeedClass : ActiveVentingUseFanSpeed
    {
        public bool ShouldMonitorFanSpeed { get; set; }
        public string Fan { get; set; }
        public int PercentageTriggerPoint { get; set; }
        public ushort MinimumRPM { get; set; }
        public ushort MaximumRPM { get; set; }
        public ushort RPMTriggerPoint { get; set; }
    }
}
