/*
 * Wraps an injected battery charging API so that no exception escapes. Any failure, including an
 * API that was never set, reads as not disabled and makes a set call return false.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public class BatteryChargingDisableServiceClass : BatteryChargingDisableService {
        public BatteryChargingDisableAPI API { get; set; }

        public bool IsBatteryChargingDisabled {
            get {
                try {
                    return API.IsBatteryChargingDisabled;
                } catch {
                    return false;
                }
            }
        }

        public bool SetBatteryChargingDisable(bool isDisabled) {
            try {
                return API.SetBatteryChargingDisable(isDisabled);
            } catch {
                return false;
            }
        }
    }
}
