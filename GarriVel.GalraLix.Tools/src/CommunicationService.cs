using System.Collections.Generic;
using GarriVel.GalraLix.Communication;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// What the lighting programs ask of the boards, each call going to the board of the given
    /// product ID.
    /// </summary>
    public interface CommunicationService
    {
        VisualizationData NewVisualizationData(ResetModifiers modifiers, int tempo, bool overridePowerState, List<byte[]> packets);
        bool SetVisualization(string pid, VisualizationData visualizationData);
        bool WriteVisualizationToEEPROM(string pid, byte visualizationType, VisualizationData visualizationData);
        bool ClearVisualizationInEEPROM(string pid, byte visualizationType);
        bool CanReadLigthsColors(string pid);
        bool LigthsAreEqualTo(string pid, List<uint> leds);
        bool SetDimligth(bool enabled, DimLigthsMode mode, int brightness);
        void EnteringIntoS3();
        void ResumingFromS3();
    }

    /// <summary>
    /// The tester's further calls, on the chassis board.
    /// </summary>
    public interface CommunicationServiceFirmwareExtended : CommunicationService, System.IDisposable
    {
        GalraLixCapableDevice ChassisDevice { get; }
        ChassisStatus ChassisStatus { get; }
        bool ConnectIfNeeded();
        bool Reset(ResetModifiers modifiers);
        bool ReadFirmwareVersion(out string version);
        string GetLatestFirmwareFile();
        bool WriteFirmware(bool verify);
        bool WriteModel(string model);
    }
}
