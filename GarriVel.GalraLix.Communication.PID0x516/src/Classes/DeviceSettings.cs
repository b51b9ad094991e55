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

    /// <summary>
    /// Report IDs: colour packages go as output reports on the LED interface (2), stored
    /// visualizations as feature reports on the storage interface (3).
    /// </summary>
    public enum Reports : byte
    {
        ReportIDUSBPackageData = 0x02,
        ReportIDVisualization = 0x03
    }
}
