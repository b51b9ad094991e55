/*
 * A no-op battery charging API: it never reports charging as disabled and reports every set call
 * as successful.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public class ASUSBatteryChargingDisableAPI : BatteryChargingDisableAPI {
        public bool IsBatteryChargingDisabled { get { return false; } }

        public bool SetBatteryChargingDisable(bool isDisabled) {
            return true;
        }
    }
}
