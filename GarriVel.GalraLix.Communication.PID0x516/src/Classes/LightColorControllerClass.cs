/*
 * Joins a visualization's set-color commands into one byte stream and sends it to the device in a
 * single API call. Only commands whose second byte is 3 are kept, and 12-byte ones are converted
 * to the 9-byte layout first.
 */
using System.Collections.Generic;
using System.Linq;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public class LightColorControllerClass : LightColorController
    {
        private const int ExplicitFormatLength = 12;

        public LightsAPI API { get; set; }

        public bool SetVisualization(VisualizationData data)
        {
            var fullCmd = new List<byte>();

            int colorCommandsAdded = 0;
            for (int idx = 0; idx < data.Commands.Count; idx++)
            {
                colorCommandsAdded += addCmdToList(data.Commands[idx], fullCmd) ? 1 : 0;
            }

            // Keeps the set-color count even. With three kept commands, colorCommandsAdded is 3,
            // so the last set-color command is appended a second time, giving four.
            if (thereAreOddNumberOfSetColors(colorCommandsAdded))
            {
                addCmdToList(getLastSetColor(data.Commands), fullCmd);
            }

            return API.SendCommand(fullCmd.ToArray());
        }

        private byte[] getLastSetColor(List<byte[]> commands)
        {
            return commands.LastOrDefault((cmd) => { return cmd[1] == 3; });
        }

        private bool thereAreOddNumberOfSetColors(int commandsAdded)
        {
            return !(commandsAdded % 2 == 0);
        }
       
        private bool addCmdToList(byte[] cmd, List<byte> fullCmd)
        {
            // Null entries are skipped. cmd[1] is read for every other entry, so each command must
            // be at least two bytes long.
            if (cmd == null || cmd[1] != 3)
            {
                return false;
            }

            if (cmd.Length == ExplicitFormatLength)
            {
                cmd = PackageTranslator.FromExplicit12CommandsToOptimized9CommandsFormat(cmd);
            }

            fullCmd.AddRange(cmd);
            return true;
        }

    }
}
