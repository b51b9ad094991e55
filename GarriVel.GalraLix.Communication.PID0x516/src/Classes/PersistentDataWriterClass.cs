/*
 * Writes a visualization by switching the shared API into write mode, joining qualifying commands
 * into one packet, sending it once and switching back; model writes and clears go straight to the
 * API.
 */
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public class PersistentDataWriterClass : PersistentDataWriter
    {
        #region Constants

        private const int ExplicitFormatLength = 12;

        #endregion

        #region Properties

        public LightsAPI API { get; set; }

        #endregion

        #region Methods

        public bool WriteModel(string modelName)
        {
            return API.WriteModel(modelName);
        }

        public bool WriteVisualization(DataID id, VisualizationData data)
        {
            // The result of WriteStart is not checked; WriteFinished runs after the send either
            // way and restores the LED interface.
            API.WriteStart(id);
            {
                List<byte> fullCmd = new List<byte>();
                for (int cmdIndex = 0; cmdIndex < data.Commands.Count; cmdIndex++)
                {
                    addCmdToList(data.Commands[cmdIndex], fullCmd);
                }
                
                // SendCommand reads only bytes 6, 7, 15 and 16, so with two 9-byte commands those
                // are bytes 6 and 7 of each command.
                var result = API.SendCommand(fullCmd.ToArray());
                API.WriteFinished();
                return result;
            }
        }

        public bool ClearVisualization(DataID id)
        {
            return API.ClearVisualization(id);
        }

        public bool SetDimligths(bool dimligthsonbattery, DimLigthsMode mode, int Brightness)
        {
            return false;
        }

        private void addCmdToList(byte[] cmd, List<byte> fullCmd)
        {
            // Commands whose second byte is not 3 are skipped; 12-byte commands go through
            // PackageTranslator first, and other lengths are appended unchanged.
            if (cmd[1] != 3)
            {
                return;
            }

            if (cmd.Length == ExplicitFormatLength)
            {
                cmd = PackageTranslator.FromExplicit12CommandsToOptimized9CommandsFormat(cmd);
            }


            fullCmd.AddRange(cmd);
        }

        #endregion
    }
}
