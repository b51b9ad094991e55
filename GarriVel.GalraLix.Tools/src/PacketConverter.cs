using System.Collections.Generic;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Turns zones and their actions into the boards' 12-byte light commands:
    /// [0] report ID (set by the board layer), [1] command, [2] block (one per zone, from 1),
    /// [3..5] LED mask (bit n lights LED n, high byte first), [6..8] first colour R G B,
    /// [9..11] second colour R G B. Each command lasts one tempo step; a block ending in a loop
    /// command repeats.
    /// </summary>
    public class PacketConverter
    {
        public const byte MorphCommand = 0x01;
        public const byte PulseCommand = 0x02;
        public const byte ColorCommand = 0x03;
        public const byte LoopCommand = 0x04;

        public const int CommandLength = 12;
        public const uint AllLeds = 0xFFFFFF;
        private const string Black = "FF000000";

        /// <summary>
        /// Commands of every zone in list order. With turnOffUnusedLeds the LEDs no zone lights get
        /// a black colour in a last block of their own.
        /// </summary>
        public List<byte[]> ConvertToByteArray(Packets packets, bool turnOffUnusedLeds)
        {
            var commands = new List<byte[]>();
            uint usedLeds = 0;
            var block = 0;
            foreach (var packet in packets)
            {
                block++;
                var leds = packet.LedMask;
                usedLeds |= leds;
                var actions = packet.Actions;
                for (var index = 0; index < actions.Length; index++)
                {
                    var action = actions[index];
                    var last = index == actions.Length - 1;
                    commands.AddRange(ConvertToByteArray((ActionEnum)action.ActionTypeID, block, action.Duration, leds,
                        action.Color1, action.Color2, last && packet.Loop));
                }
            }
            var unusedLeds = AllLeds & ~usedLeds;
            if (turnOffUnusedLeds && unusedLeds != 0)
                commands.AddRange(ConvertToByteArray(ActionEnum.Color, block + 1, 1, unusedLeds, Black, Black, true));
            return commands;
        }

        /// <summary>
        /// Commands of one action on the LEDs of usedLeds. A colour or pulse is repeated for each
        /// step of its duration; a morph takes one step and then holds its second colour for the
        /// remaining steps. A duration under one step (or Infinite) counts as one step. With
        /// addLoop a loop command closes the block.
        /// </summary>
        public List<byte[]> ConvertToByteArray(ActionEnum actionType, int block, int duration, uint usedLeds, string color1, string color2, bool addLoop)
        {
            var commands = new List<byte[]>();
            var steps = (duration < 1 || duration == (int)DurationEnum.Infinite) ? 1 : duration;
            var command = commandFor(actionType);
            if (actionType == ActionEnum.Black)
                color1 = color2 = Black;
            else if (command == ColorCommand)
                color2 = color1;
            commands.Add(newCommand(command, block, usedLeds, color1, color2));
            for (var step = 1; step < steps; step++)
            {
                commands.Add(command == MorphCommand
                    ? newCommand(ColorCommand, block, usedLeds, color2, color2)
                    : newCommand(command, block, usedLeds, color1, color2));
            }
            if (addLoop)
                commands.Add(newCommand(LoopCommand, block, 0, Black, Black));
            return commands;
        }

        private static byte commandFor(ActionEnum actionType)
        {
            switch (actionType)
            {
                case ActionEnum.Morph:
                case ActionEnum.SpectrumCycling:
                case ActionEnum.PlayPowerStatus:
                    return MorphCommand;
                case ActionEnum.Pulse:
                case ActionEnum.Flash:
                case ActionEnum.BeatMR:
                case ActionEnum.DimPulse:
                case ActionEnum.PPS_Pulse:
                    return PulseCommand;
                default:
                    return ColorCommand;
            }
        }

        private static byte[] newCommand(byte command, int block, uint leds, string color1, string color2)
        {
            var packet = new byte[CommandLength];
            byte a, r, g, b;
            packet[1] = command;
            packet[2] = (byte)block;
            packet[3] = (byte)(leds >> 16);
            packet[4] = (byte)(leds >> 8);
            packet[5] = (byte)leds;
            Utils.GetColorComponents(color1, out a, out r, out g, out b);
            packet[6] = r;
            packet[7] = g;
            packet[8] = b;
            Utils.GetColorComponents(color2, out a, out r, out g, out b);
            packet[9] = r;
            packet[10] = g;
            packet[11] = b;
            return packet;
        }
    }
}
