/*
 * Reads the stealth-mode status byte from the native MDDL library, returning 0 when the call
 * throws, such as when the DLL cannot be loaded.
 */
using System;

namespace GarriVel.CommandCenter.Tools
{
    public class QuantaStealthModeReader : IStealthModeReader
    {
        public int GetStealthMode()
        {
            byte byKB = 0;
            byte bySM = 0;
            try
            {
                MadDogHelper.MDDL_GetAlienKBSMStatus(out byKB, out bySM);
            }
            catch (Exception)
            {
            }
            return bySM;
        }
    }
}
