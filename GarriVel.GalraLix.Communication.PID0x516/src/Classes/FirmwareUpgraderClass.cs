/*
 * Finds the newest firmware ROM file for the configured product under a folder tree and has the
 * lights API write it to the device. WriteFirmware stops with false when FirmwareFilesPath is
 * unset. Otherwise it takes the path chosen by LatestFirmwareFile, and it calls API.WriteFirmware
 * only when that file exists on disk.
 */
using System;
using System.IO;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public class FirmwareUpgraderClass : FirmwareUpgrader
    {
        public string FirmwareFilesPath { get; set; }
        public LightsAPI API { get; set; }

        public bool WriteFirmware(bool verify)
        {
            if (string.IsNullOrEmpty(FirmwareFilesPath))
            {
                return false;
            }

            // An empty result from LatestFirmwareFile makes File.Exists false, so no write is
            // attempted.
            string firmwareFile = LatestFirmwareFile();
            bool canUpgradeFirmware = System.IO.File.Exists(firmwareFile);
            return canUpgradeFirmware && API.WriteFirmware(firmwareFile,verify);
        }

        public string LatestFirmwareFile()
        {
            var productId = DeviceSettings.ProductId;
            // With a product ID of 0x516, ToString("X") gives "516", PadLeft makes it "0516", and
            // the filter becomes FW?_0516_*.ROM.
            string fwFilter = string.Format("FW?_{0}_*.{1}", productId.ToString("X").PadLeft(4, '0'), "ROM");
            var files = Directory.GetFiles(FirmwareFilesPath, fwFilter, SearchOption.AllDirectories);

            if (files.Length == 0)
            {
                return "";
            }

            int fwVersion = 0;
            string latestFile = "";

            foreach (var firmwareFile in files)
            {
                try
                {
                    var filename = Path.GetFileNameWithoutExtension(firmwareFile);
                    var pos = filename.LastIndexOf('_');
                    // The version is the text after the last underscore. FW1_0516_12.ROM yields
                    // 12. Tails that are not integers are skipped. Because fwVersion starts at 0
                    // and the test is strictly greater, a version of 0 or below is never chosen,
                    // and on equal versions the first file found wins.
                    if (int.TryParse(filename.Substring(pos + 1), out int version))
                    {
                        if (version > fwVersion)
                        {
                            fwVersion = version;
                            latestFile = firmwareFile;
                        }
                    }

                }
                catch (Exception ex) { }
            }

            return latestFile;
        }



    }
}
