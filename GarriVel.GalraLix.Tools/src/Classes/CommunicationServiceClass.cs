/*
 * Implements both board-service interfaces over a device repository passed in at construction.
 * Calls taking a product ID find a present device with that ID, while dimming, connect, reset,
 * firmware and model calls go to the repository's chassis device. Each of these returns false
 * without touching any board when no device is found, because the && short-circuits before the
 * device call. The sleep notifications go to every device in the repository. Firmware calls pass
 * through firmwareChassis, which fills in the firmware folder first, and Dispose disposes the
 * repository, so this object owns it.
 */
using System;
using System.Collections.Generic;
using GarriVel.GalraLix.Communication;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Tools.Classes
{
    /// <summary>
    /// Routes each call to the plugged-in board of the product ID (or to the chassis board) of
    /// its own device repository; an absent board answers false.
    /// </summary>
    public class CommunicationServiceClass : CommunicationServiceFirmwareExtended
    {
        private readonly GalraLixDeviceRepository deviceRepository;
        /// <summary>
        /// Built once per instance by the factory and used only to turn the chassis's numeric
        /// firmware version into text.
        /// </summary>
        private readonly FirmwareVersionFormatter versionFormatter = ObjectFactory.NewFirmwareVersionFormatter();

        public CommunicationServiceClass(GalraLixDeviceRepository repository)
        {
            deviceRepository = repository;
        }

        public GalraLixCapableDevice ChassisDevice
        {
            // Read from the repository on each access, so it can be null; the methods below copy
            // it into a local once, so the object they test is the one they use.
            get { return deviceRepository.ChassisDevice; }
        }

        public ChassisStatus ChassisStatus
        {
            get
            {
                var chassis = ChassisDevice;
                if (chassis == null)
                    return ChassisStatus.NotPresent;
                // Null maps to NotPresent, a boot-loader status maps to BootloaderMode, and any
                // other device status counts as Ready.
                return chassis.Status == DeviceStatus.IsBootloader ? ChassisStatus.BootloaderMode : ChassisStatus.Ready;
            }
        }

        public VisualizationData NewVisualizationData(ResetModifiers modifiers, int tempo, bool overridePowerState, List<byte[]> packets)
        {
            // Only packs the arguments; no board is contacted and no product ID is involved.
            return new VisualizationData { Modifiers = modifiers, Tempo = tempo, OverridePowerStatus = overridePowerState, Commands = packets };
        }

        public bool SetVisualization(string pid, VisualizationData visualizationData)
        {
            var device = deviceFor(pid);
            return device != null && device.SetVisualization(visualizationData);
        }

        public bool WriteVisualizationToEEPROM(string pid, byte visualizationType, VisualizationData visualizationData)
        {
            var device = deviceFor(pid);
            // The byte is cast straight to DataID with no range check here, so the caller must
            // pass a valid data ID.
            return device != null && device.WriteVisualization((DataID)visualizationType, visualizationData);
        }

        public bool ClearVisualizationInEEPROM(string pid, byte visualizationType)
        {
            var device = deviceFor(pid);
            return device != null && device.ClearVisualization((DataID)visualizationType);
        }

        public bool CanReadLigthsColors(string pid)
        {
            var device = deviceFor(pid);
            return device != null && device.CanReadLigthsColors();
        }

        public bool LigthsAreEqualTo(string pid, List<uint> leds)
        {
            var device = deviceFor(pid);
            return device != null && device.DefaultLigthsAreEqualTo(leds);
        }

        public bool SetDimligth(bool enabled, DimLigthsMode mode, int brightness)
        {
            var chassis = ChassisDevice;
            return chassis != null && chassis.SetDimligths(enabled, mode, brightness);
        }

        public void EnteringIntoS3()
        {
            // Sent to every device in the repository, present or not, unlike the product-ID calls,
            // which skip absent boards.
            deviceRepository.AllDevices.ForEach(device => device.EnteringIntoS3());
        }

        public void ResumingFromS3()
        {
            deviceRepository.AllDevices.ForEach(device => device.ResumingFromS3());
        }

        public bool ConnectIfNeeded()
        {
            var chassis = ChassisDevice;
            return chassis != null && chassis.ConnectIfNeeded();
        }

        public bool Reset(ResetModifiers modifiers)
        {
            var chassis = ChassisDevice;
            return chassis != null && chassis.Reset(modifiers);
        }

        /// <summary>
        /// The chassis board's firmware version as text, e.g. "12.34".
        /// </summary>
        public bool ReadFirmwareVersion(out string version)
        {
            // Set before any check because an out parameter must be assigned on every path, so a
            // failed read leaves the caller with an empty string.
            version = "";
            var chassis = ChassisDevice;
            int number;
            if (chassis == null || !chassis.GetFirmwareVersion(out number))
                return false;
            version = versionFormatter.ToString(number);
            return true;
        }

        public string GetLatestFirmwareFile()
        {
            var chassis = firmwareChassis();
            // Returns an empty string both when there is no chassis and when the device reports no
            // file, so callers never get null.
            return chassis == null ? "" : chassis.LatestFirmwareFile() ?? "";
        }

        /// <summary>
        /// The board is searched again after the write: it left for its boot loader meanwhile,
        /// when the search that its watcher's removal asked for was refused, and it stays there
        /// after a failed write.
        /// </summary>
        public bool WriteFirmware(bool verify)
        {
            var chassis = firmwareChassis();
            if (chassis == null)
                return false;
            bool written = chassis.WriteFirmware(verify);
            // Runs even after a failed write, and its result replaces IsPresent, but the method
            // still returns only the write's result.
            chassis.IsPresent = chassis.ForceConnection();
            return written;
        }

        public bool WriteModel(string model)
        {
            var device = ChassisDevice;
            return device != null && device.WriteModel(model);
        }

        public void Dispose()
        {
            deviceRepository.Dispose();
        }

        /// <summary>
        /// The chassis board, looking for its firmware files under the program's folder unless it
        /// was given another.
        /// </summary>
        private GalraLixCapableDevice firmwareChassis()
        {
            var chassis = ChassisDevice;
            // Set only while the path is null or empty, so a folder assigned earlier is kept; the
            // assignment stays on the device for later calls.
            if (chassis != null && string.IsNullOrEmpty(chassis.FirmwareFilesPath))
                chassis.FirmwareFilesPath = ApplicationSettings.StartupPath;
            return chassis;
        }

        private GalraLixCapableDevice deviceFor(string pid)
        {
            // Both conditions must hold, so an unplugged board with a matching ID is skipped; the
            // IDs are compared with ==, which is ordinal and case-sensitive.
            return deviceRepository.AllDevices.Find(device => device.IsPresent && device.ProductId == pid);
        }
    }
}
