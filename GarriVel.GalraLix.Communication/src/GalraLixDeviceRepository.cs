using System;
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication
{
    /// <summary>
    /// Every lighting board the plug-ins know, which of them are plugged in, and events when that
    /// changes.
    /// </summary>
    public interface GalraLixDeviceRepository : IDisposable
    {
        List<GalraLixCapableDevice> AllDevices { get; }

        /// <summary>
        /// The present board built into the chassis, or null.
        /// </summary>
        GalraLixCapableDevice ChassisDevice { get; }

        /// <summary>
        /// The present board with the lowest device type, or null.
        /// </summary>
        GalraLixCapableDevice MainDevice { get; }

        /// <summary>
        /// A plug event came for a board while the set of present boards stayed the same, e.g. a
        /// board that re-enumerated.
        /// </summary>
        event DeviceChangedEventHandle DevicesChanged;

        /// <summary>
        /// The set of present boards is not the same as before.
        /// </summary>
        event DeviceChangedEventHandle DevicesAddedRemoved;
    }
}
