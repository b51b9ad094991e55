/*
 * Finds the newest firmware HEX file under FirmwareFilesPath and hands it to the API to be
 * flashed. WriteFirmware refuses, returning false, while a firmware write is already running, when
 * the folder is unset or missing, or when no file qualifies. LatestFirmwareFile builds a search
 * pattern from the product id as four hex digits and reads each match's revision from the text
 * after the last underscore in its name.
 */
using System;
using System.IO;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    public class FirmwareUpgraderClass : FirmwareUpgrader
    {
        public string FirmwareFilesPath { get; set; }
        public LightsAPI API { get; set; }

        public bool WriteFirmware(bool verify)
        {
            if (API.IsWritingFirmware)
            {
                return false;
            }

            if (String.IsNullOrEmpty(FirmwareFilesPath) || !Directory.Exists(FirmwareFilesPath))
            {
                return false;
            }

            string latestFirmwarePath = LatestFirmwareFile();
            // LatestFirmwareFile returns "" when nothing qualifies, and File.Exists("") is false,
            // so that case stops here.
            if (!File.Exists(latestFirmwarePath))
            {
                return false;
            }

            return API.WriteFirmware(latestFirmwarePath, verify);
        }

        public string LatestFirmwareFile()
        {
			string productId = string.Format("{0:X4}", DeviceSettings.ProductId);
			// With ProductId 0x514 the pattern is "FW?_0514_*.HEX", searched in every subfolder.
			string filenamePattern = string.Format("FW?_{0}_*.{1}", productId, "HEX");

			string[] files = Directory.GetFiles(FirmwareFilesPath, filenamePattern, SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                return "";
            }

            // Starting at 0 means a revision of 0 or below is never chosen; on equal revisions the
            // first file listed wins.
            int maxRevision = 0;
            string maxFile = "";
            foreach (string file in files)
            {
                try
                {
                    string filename = Path.GetFileNameWithoutExtension(file);
                    int lastUnderscore = filename.LastIndexOf('_');
                    // For "FW1_0514_A_12" this gives "12"; a tail that isn't an integer fails
                    // TryParse and the file is skipped.
                    string rev = filename.Substring(lastUnderscore + 1);
                    int irev;
                    if (Int32.TryParse(rev, out irev))
                    {
                        if (irev > maxRevision)
                        {
                            maxRevision = irev;
                            maxFile = file;
                        }
                    }
                }
                catch { }
            }

            return maxFile;
        }
    }
}
