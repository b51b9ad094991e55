/*
 * Finds the newest firmware ROM file for this board under FirmwareFilesPath and hands it to the
 * API's WriteFirmware. It refuses while a write is in progress, when no path is set or when no
 * file is found.
 */
using System.IO;
using GarriVel.MasterIOBoard.Communication;
using System;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class FirmwareUpgraderClass : FirmwareUpgrader
    {
        public string FirmwareFilesPath { get; set; }
        public LightsAPI API { get; set; }

        public bool WriteFirmware(bool verify)
        {
            if (API.IsWritingFirmware)
            {
                return false; //already writing firmware, can't do it now.
            }

            if (string.IsNullOrEmpty(FirmwareFilesPath))
            {
                return false;
            }

            string fileToWrite = LatestFirmwareFile();

            // LatestFirmwareFile returns an empty string when nothing qualifies, and File.Exists
            // reports false for it.
            if (!System.IO.File.Exists(fileToWrite))
            {
                return false;
            }
            return API.WriteFirmware(fileToWrite, verify);
        }

        public string LatestFirmwareFile()
        {
            // The letter is D for the two listed platform values and M for any other platform.
            string platform = (Tools.SystemInfo.Platform == Tools.Platform.Clevo_Plat || Tools.SystemInfo.Platform == Tools.Platform.MONTBLANC_Plat) ? "D" : "M";
            // The ID is formatted as four upper-case hex digits, zero-padded: a value of 0x4A
            // gives 004A.
            string productIdStr = string.Format("{0:X4}", (ushort) Enums.PID_0x511);
            const string extensionStr = "ROM";
            // With platform M and ID 004A, the pattern is FWM_004A_*.ROM, and subfolders are
            // searched as well.
            string searchString = string.Format("FW{0}_{1}_*.{2}", platform, productIdStr, extensionStr);
            string[] files = Directory.GetFiles(FirmwareFilesPath, searchString, SearchOption.AllDirectories);

            if (files.Length == 0)
            {
                return "";
            }
            int maxSubVersion = 0;
            string maxVersion = "";

            // The number after the last underscore of the name is compared: FWM_004A_12.ROM gives
            // 12. The highest number wins, a tie keeps the earlier file, and names whose suffix is
            // not a number greater than 0 are skipped, so the result is empty when no file passes.
            foreach (var file in files)
            {
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(file);
                    int lastUnderscoreIndex = fileName.LastIndexOf('_');

                    int subVersion;
                    if (int.TryParse(fileName.Substring(lastUnderscoreIndex + 1), out subVersion))
                    {
                        if (subVersion > maxSubVersion)
                        {
                            maxSubVersion = subVersion;
                            maxVersion = file;
                        }
                    }
                }
                catch
                {
                }
            }

            return maxVersion;
        }
    }
}
