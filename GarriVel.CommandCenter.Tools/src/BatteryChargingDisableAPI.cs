/*
 * Contract to read, and to set with a success result, whether battery charging is disabled.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface BatteryChargingDisableAPI
    {
        bool IsBatteryChargingDisabled { get; }

        bool SetBatteryChargingDisable(bool isDisabled);
    }
}
