using System;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public class DeviceSettings
    {
        /// <summary>
        /// USB product ID that every interface lookup and the forced-open check match against.
        /// </summary>
        public const UInt16 ProductId = 0x516;
    }
}
