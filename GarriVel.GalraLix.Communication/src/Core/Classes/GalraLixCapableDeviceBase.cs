/*
 * Holds the parts of a device and forwards each public member to the one part that performs it:
 * light output, persistent reads, persistent writes, firmware, or connection. Connection also
 * covers reset, S3 transitions and disposal. It keeps no state of its own, so results and side
 * effects are entirely those of the part. Subclasses that also declare the device interfaces
 * satisfy them through these public members.
 */
using System;
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.Core.Classes
{
    /// <summary>
    /// A device is built from parts that the board's ObjectFactory sets; every call is handed to
    /// the part that does it.
    /// </summary>
    public class GalraLixCapableDeviceBase
    {
        /// <summary>
        /// Each part must be set before its members are used; a call that reaches an unset part
        /// throws NullReferenceException.
        /// </summary>
        public LightColorController LightColorController { get; set; }
        public PersistentDataReader PersistentDataReader { get; set; }
        public PersistentDataWriter PersistentDataWriter { get; set; }
        public FirmwareUpgrader FirmwareUpgrader { get; set; }
        public ConnectionController ConnectionController { get; set; }

        public bool SetVisualization(VisualizationData data)
        {
            return LightColorController.SetVisualization(data);
        }

        public bool ReadModelFromBoard(out string model)
        {
            return PersistentDataReader.ReadModelFromBoard(out model);
        }

        public bool GetFirmwareVersion(out int version)
        {
            return PersistentDataReader.GetFirmwareVersion(out version);
        }

        public bool DefaultLigthsAreEqualTo(List<uint> colors)
        {
            return PersistentDataReader.DefaultLigthsAreEqualTo(colors);
        }

        public bool CanReadLigthsColors()
        {
            return PersistentDataReader.CanReadLigthsColors();
        }

        public bool WriteVisualization(DataID dataId, VisualizationData data)
        {
            return PersistentDataWriter.WriteVisualization(dataId, data);
        }

        public bool ClearVisualization(DataID dataId)
        {
            return PersistentDataWriter.ClearVisualization(dataId);
        }

        public bool SetDimligths(bool dimligthsonbattery, DimLigthsMode mode, int brightness)
        {
            return PersistentDataWriter.SetDimligths(dimligthsonbattery, mode, brightness);
        }

        public bool WriteFirmware(bool verify)
        {
            return FirmwareUpgrader.WriteFirmware(verify);
        }

        public string LatestFirmwareFile()
        {
            return FirmwareUpgrader.LatestFirmwareFile();
        }

        /// <summary>
        /// The path lives in the FirmwareUpgrader, so replacing that part drops any value set here.
        /// </summary>
        public string FirmwareFilesPath
        {
            get { return FirmwareUpgrader.FirmwareFilesPath; }
            set { FirmwareUpgrader.FirmwareFilesPath = value; }
        }

        /// <summary>
        /// Read live from the connection part on every get.
        /// </summary>
        public DeviceStatus Status
        {
            get { return ConnectionController.Status; }
        }

        public bool ConnectIfNeeded()
        {
            return ConnectionController.ConnectIfNeeded();
        }

        public bool ForceConnection()
        {
            return ConnectionController.ForceConnection();
        }

        public bool Reset(ResetModifiers modifier)
        {
            return ConnectionController.Reset(modifier);
        }

        public void EnteringIntoS3()
        {
            ConnectionController.EnteringIntoS3();
        }

        public void ResumingFromS3()
        {
            ConnectionController.ResumingFromS3();
        }

        /// <summary>
        /// ConnectionController must also implement IDisposable, otherwise the cast throws
        /// InvalidCastException. The other parts are not disposed here.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)ConnectionController).Dispose();
        }
    }
}
