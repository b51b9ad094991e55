using System;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication
{
    /// <summary>
    /// One lighting board as the lighting programs see it: what it is, whether it is plugged in,
    /// and every call its plug-in offers.
    /// </summary>
    public interface GalraLixCapableDevice : LightColorController, PersistentDataReader, PersistentDataWriter, FirmwareUpgrader, ConnectionController, IDisposable
    {
        DeviceType DeviceType { get; }

        /// <summary>
        /// The USB product ID as four hex digits, e.g. "0514".
        /// </summary>
        string ProductId { get; }

        string Model { get; }

        string Description { get; }

        bool IsPresent { get; set; }

        bool IsInstalled { get; set; }
    }
}
