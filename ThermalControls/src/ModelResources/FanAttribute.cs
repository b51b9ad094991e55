using System;

namespace GarriVel.ThermalControls.ModelResources
{
    /// <summary>
    /// What a fan offers: a speed it reports, a speed the user may set (USER_CONTROLLABLE is the
    /// same flag), and being the fan whose speed triggers the active vents.
    /// </summary>
    [Flags]
    public enum FanAttribute
    {
        None = 0,
        SpeedSetting = 1,
        Writable = 2,
        USER_CONTROLLABLE = Writable,
        ActiveVentingTriggerPoint = 4
    }
}
