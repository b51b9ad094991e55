/*
 * Kinds of setting a command changes, used as command identity.
 */
namespace GarriVel.ThermalControls.Domain.Classes
{
    public enum SettingType { VentingFixedPosition, PowerOnBehavior, UseFanSpeed, ThermalControlFanSetting, FanControlMode }
}
