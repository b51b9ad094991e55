namespace GarriVel.GalraLix.Communication
{
    /// <summary>
    /// Flashes the newest firmware file found under FirmwareFilesPath.
    /// </summary>
    public interface FirmwareUpgrader
    {
        string FirmwareFilesPath { get; set; }

        bool WriteFirmware(bool verify);

        string LatestFirmwareFile();
    }
}
