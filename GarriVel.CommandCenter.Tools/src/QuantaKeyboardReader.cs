/*
 * Reads the keyboard status byte from the native MDDL library, returning 0 when the call throws,
 * such as when the DLL cannot be loaded.
 */
using System;

namespace GarriVel.CommandCenter.Tools
{
    public class QuantaKeyboardReader : IGalraLixKeyBoardReader
    {
        public int GetKeyBoardValue()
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
            return byKB;
        }
    }
}
