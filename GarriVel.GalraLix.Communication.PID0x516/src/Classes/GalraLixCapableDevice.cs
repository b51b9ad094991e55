/*
 * Supplies one shared device object and describes a single device model whose identity values are
 * fixed in code. The repository builds the device once through ObjectFactory and hands back that
 * same object afterwards. The device class fills in identity properties itself and forwards every
 * capability call unchanged to GalraLixCapableDeviceBase, so all device behaviour lives in the
 * base class.
 */
using System;
using System.Collections.Generic;
using GarriVel.GalraLix.Communication.Core.Classes;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;
using GarriVel.MasterIOBoard.Communication.Core.Classes;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    /// <summary>
    /// Lazily created single shared device; the null check is not locked, so concurrent first
    /// access can create two instances.
    /// </summary>
    public class GalraLixCapableDeviceRepository
    {
        /// <summary>
        /// Assigned only inside the Instance getter, so once created it is returned on every later
        /// call for the life of the process.
        /// </summary>
        private static GalraLixCapableDevice instance;

        public static GalraLixCapableDevice Instance
        {
            get {

                if (instance == null)
                {
                    instance = ObjectFactory.NewGalraLixCapableDevice();
                }

                return instance;
            }
        }

    }

    /// <summary>
    /// Exposes the base class members through explicit interface implementations, so each
    /// capability is reachable only through a cast to its interface.
    /// </summary>
    public class GalraLixCapableDeviceClass : GalraLixCapableDeviceBase, 
    GalraLixCapableDevice, LightColorController, PersistentDataReader, 
    PersistentDataWriter, FirmwareUpgrader, ConnectionController, IDisposable
    {
        public DeviceType DeviceType
        {
            // Description embeds this value, so it reads "TactX TactX", because the enum name is
            // appended after the literal prefix.
            get { return DeviceType.TactX; }
        }

        public string ProductId
        {
            // Formats the product id as four uppercase hex digits, e.g. 0x516 becomes "0516".
            get { return string.Format("{0:X4}", DeviceSettings.ProductId); }
        }

        public string Model
        {
            // Fixed text; it is not read from the board, which
            // PersistentDataReader.ReadModelFromBoard does separately.
            get { return "Tanaris"; }
        }

        public string Description
        {
            get { return string.Format("TactX {0}", DeviceType); }
        }

        /// <summary>
        /// Plain auto-properties; nothing in this class sets them, so they stay false until a
        /// caller assigns them.
        /// </summary>
        public bool IsPresent { get; set; }
        public bool IsInstalled { get; set; }

        /// <summary>
        /// Always reports success without writing anything to the device.
        /// </summary>
        public bool WriteModel(string modelName)
        {
            return true;
        }

        /// <summary>
        /// Calling base here reaches the base class method directly; calling through the interface
        /// instead would re-enter this explicit member and recurse.
        /// </summary>
        bool LightColorController.SetVisualization(VisualizationData data)
        {
            return base.SetVisualization(data);
        }

        bool PersistentDataReader.ReadModelFromBoard(out string model)
        {
            return base.ReadModelFromBoard(out model);
        }

        bool PersistentDataReader.GetFirmwareVersion(out int version)
        {
            return base.GetFirmwareVersion(out version);
        }

        bool PersistentDataReader.DefaultLigthsAreEqualTo(List<uint> colors)
        {
            return base.DefaultLigthsAreEqualTo(colors);
        }

        bool PersistentDataReader.CanReadLigthsColors()
        {
            return base.CanReadLigthsColors();
        }

        bool PersistentDataWriter.WriteVisualization(DataID dataId, VisualizationData data)
        {
            return base.WriteVisualization(dataId, data);
        }

        bool PersistentDataWriter.ClearVisualization(DataID dataId)
        {
            return base.ClearVisualization(dataId);
        }

        bool PersistentDataWriter.SetDimligths(bool enabled, DimLigthsMode mode, int level)
        {
            return base.SetDimligths(enabled, mode, level);
        }

        bool FirmwareUpgrader.WriteFirmware(bool verify)
        {
            return base.WriteFirmware(verify);
        }

        string FirmwareUpgrader.LatestFirmwareFile()
        {
            return base.LatestFirmwareFile();
        }

        /// <summary>
        /// Both accessors forward to the base property, so a path set through the interface is the
        /// same value the base upgrade logic reads.
        /// </summary>
        string FirmwareUpgrader.FirmwareFilesPath
        {
            get { return base.FirmwareFilesPath; }
            set { base.FirmwareFilesPath = value; }
        }

        bool ConnectionController.ForceConnection()
        {
            return base.ForceConnection();
        }

        void ConnectionController.EnteringIntoS3()
        {
            base.EnteringIntoS3();
        }

        void ConnectionController.ResumingFromS3()
        {
            base.ResumingFromS3();
        }

        /// <summary>
        /// Read-only through this interface, so callers cannot set the status.
        /// </summary>
        DeviceStatus ConnectionController.Status
        {
            get { return base.Status; }
        }

        /// <summary>
        /// Reachable only through IDisposable, which is how a using statement calls it; the call
        /// goes straight to the base class cleanup.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }
    }
}
