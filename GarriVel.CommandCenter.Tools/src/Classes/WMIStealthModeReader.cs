/*
 * Maps the injected BIOS support API's stealth state to 1 or 0. Unlike the other readers, it does
 * not catch exceptions.
 */
using GarriVel.Tools;
using GarriVel.Tools.CCBiosSupport.COM;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class WMIStealthModeReader : IStealthModeReader
    {
        public BiosSupportAPI BiosSupportAPI { get; set; }

        public int GetStealthMode()
        {
            if (!BiosSupportAPI.GetStealthModeState())
            {
                return 0;
            }
            return 1;
        }
    }
}
