using System.Collections.Generic;

namespace GarriVel.GalraLix.Communication
{
    /// <summary>
    /// Reads what the board keeps: its model name and its firmware version.
    /// </summary>
    public interface PersistentDataReader
    {
        bool ReadModelFromBoard(out string response);

        bool GetFirmwareVersion(out int version);

        bool DefaultLigthsAreEqualTo(List<uint> data);

        bool CanReadLigthsColors();
    }
}
