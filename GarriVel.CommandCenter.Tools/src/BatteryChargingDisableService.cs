/*
 * Service contract with the same members: read, or set with a success result, whether battery
 * charging is disabled.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface BatteryChargingDisableService
    {
        bool IsBatteryChargingDisabled { get; }

        bool SetBatteryChargingDisable(bool isDisabled);
    }
}
