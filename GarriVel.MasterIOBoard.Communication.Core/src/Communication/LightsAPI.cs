using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.MasterIOBoard.Communication
{
    /// <summary>
    /// What every board driver (lighting boards and the master IO board) offers: connection,
    /// status, commands, persistent data, firmware and the sleep hooks.
    /// </summary>
    public interface LightsAPI
    {
        bool IsConnected { get; }
        DeviceStatus Status { get; }
        bool IsWritingFirmware { get; }
        DeviceStatus OpenDevice();
        DeviceStatus ForceConnection();
        bool SendCommand(byte[] reportPacket);
        DeviceStatus SendResetCommand(ResetModifiers resetModifier);
        bool SendStartCommand(bool overridePowerStatus);
        bool SendTimingCommand(int timing);
        bool WriteModel(string modelName);
        bool ReadModel(out string response);
        bool GetFirmwareVersion(out int version);
        bool ClearVisualization(DataID id);
        bool WriteStart(DataID id);
        bool WriteFinished();
        bool WriteFirmware(string romFile, bool verify);
        List<uint> ReadLedColorDefaults();
        bool SetDimligths(DimLigthsMode mode, int brightness);
        void RegisterForWatcherEvents();
        void EnteringIntoS3();
        void ResumingFromS3();
    }
}
