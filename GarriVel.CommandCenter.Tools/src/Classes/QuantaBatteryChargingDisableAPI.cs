/*
 * A stub battery charging API: it never reports charging as disabled, and every set request
 * reports success without doing anything.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public class QuantaBatteryChargingDisableAPI : BatteryChargingDisableAPI {
        
        public bool IsBatteryChargingDisabled { get { return false; } }
        
        public bool SetBatteryChargingDisable(bool isDisabled) {
            return true;
        }
    }
}
