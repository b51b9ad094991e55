/*
 * Reads and sets the battery-charging-disable flag by forwarding to BiosSupportAPI, which must be
 * assigned before use. The setter returns that API's result unchanged.
 */
using GarriVel.Tools;
using GarriVel.Tools.CCBiosSupport.COM;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class WMIBatteryChargingDisableAPI : BatteryChargingDisableAPI
    {
        public BiosSupportAPI BiosSupportAPI { get; set; }

        public bool IsBatteryChargingDisabled
        {
            get { return this.BiosSupportAPI.GetBatteryChargingDisable(); }
        }

        public bool SetBatteryChargingDisable(bool isDisabled)
        {
            return this.BiosSupportAPI.SetBatteryChargingDisable(isDisabled);
        }
    }
}
