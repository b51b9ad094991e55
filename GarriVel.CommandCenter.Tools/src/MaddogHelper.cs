/*
 * Binds the native MDDL.dll export that returns two status bytes, keyboard and stealth mode,
 * through out parameters.
 */
using System;
using System.Runtime.InteropServices; 

namespace GarriVel.CommandCenter.Tools
{
    internal class MadDogHelper
    {
        [DllImport("MDDL.dll", CharSet = CharSet.Auto, EntryPoint = "MDDL_GetAlienKBSMStatus")]
        public static extern Int32 MDDL_GetAlienKBSMStatus(out byte byKB, out byte bySM); 
    }
}
