/*
 * Checks how PacketConverter turns zones, or a single tester action, into 12-byte controller
 * commands. In the expected arrays, byte 1 is the command code and byte 2 the block number. Bytes
 * 3 to 5 hold a 24-bit LED mask with the high byte first, and bytes 6 to 8 and 9 to 11 hold two
 * RGB colours.
 */
using System.Linq;
using GarriVel.GalraLix.Tools;
using Xunit;

namespace GarriVel.Tests.GalraLix
{
    public class PacketConverterTests
    {
        /// <summary>
        /// Actions come in groups of four: action type, duration, first colour and second colour;
        /// the integer division drops a trailing group shorter than four.
        /// </summary>
        private static PacketData zone(ThemeDataset ds, int zoneId, bool loop, int[] leds, params object[] actions)
        {
            var packet = new PacketData("zone" + zoneId, zoneId, false);
            foreach (var led in leds)
                packet.Leds.Add(new Led("led" + led, led, ""));
            var rows = new ThemeDataset.ActionsRow[actions.Length / 4];
            for (var i = 0; i < rows.Length; i++)
            {
                rows[i] = ds.Actions.NewActionsRow();
                rows[i].ActionTypeID = (int)(ActionEnum)actions[i * 4];
                rows[i].Duration = (int)actions[i * 4 + 1];
                rows[i].Color1 = (string)actions[i * 4 + 2];
                rows[i].Color2 = (string)actions[i * 4 + 3];
            }
            packet.SetActions(rows, loop);
            return packet;
        }

        [Fact]
        public void ZonesBecomeBlocksOfCommandsWithLedMaskColoursAndLoop()
        {
            var ds = new ThemeDataset();
            var packets = new Packets
            {
                zone(ds, 1, true, new[] { 0, 2, 17 }, ActionEnum.Morph, 3, "#FFFF0000", "#FF0000FF"),
                zone(ds, 2, false, new[] { 1 }, ActionEnum.Color, 0, "#FF00FF00", "#FF123456", ActionEnum.Pulse, 2, "#FFFFFFFF", "#FF000000")
            };

            var commands = new PacketConverter().ConvertToByteArray(packets, false);

            Assert.All(commands, c => Assert.Equal(12, c.Length));
            // LEDs 0, 2 and 17 give the mask 1 + 4 + 131072 = 0x020005; #FFFF0000 and #FF0000FF
            // lose their alpha byte and become FF 00 00 and 00 00 FF.
            Assert.Equal(new byte[] { 0, 1, 1, 0x02, 0x00, 0x05, 0xFF, 0, 0, 0, 0, 0xFF }, commands[0]);
            // The morph's further steps hold its second colour.
            Assert.Equal(new byte[] { 0, 3, 1, 0x02, 0x00, 0x05, 0, 0, 0xFF, 0, 0, 0xFF }, commands[1]);
            // A morph of duration 3 yields its first command and two repeats, followed by one
            // command with code 4 because the zone loops.
            Assert.Equal(commands[1], commands[2]);
            Assert.Equal(new byte[] { 0, 4, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, commands[3]);
            // A colour takes one step and paints both colour slots; a pulse repeats per step; no loop.
            Assert.Equal(new byte[] { 0, 3, 2, 0, 0, 0x02, 0, 0xFF, 0, 0, 0xFF, 0 }, commands[4]);
            Assert.Equal(new byte[] { 0, 2, 2, 0, 0, 0x02, 0xFF, 0xFF, 0xFF, 0, 0, 0 }, commands[5]);
            Assert.Equal(commands[5], commands[6]);
            // The first zone gives 3 morph commands plus the code-4 command, and the second gives
            // 1 colour and 2 pulse commands, for 7 in all.
            Assert.Equal(7, commands.Count);
        }

        [Fact]
        public void UnusedLedsAreTurnedOffInALastBlockOnlyWhenAsked()
        {
            var ds = new ThemeDataset();
            var packets = new Packets { zone(ds, 1, false, new[] { 0, 1 }, ActionEnum.Color, 0, "#FFFF0000", "#FFFF0000") };

            var off = new PacketConverter().ConvertToByteArray(packets, true);

            Assert.Equal(3, off.Count);
            // The off block covers every LED the zones left unused: LEDs 0 and 1 make the mask
            // 0x000003, and its complement within 24 bits is 0xFFFFFC, with both colours black.
            Assert.Equal(new byte[] { 0, 3, 2, 0xFF, 0xFF, 0xFC, 0, 0, 0, 0, 0, 0 }, off[1]);
            // A closing command with code 4 follows the off block, although the zone itself does
            // not loop.
            Assert.Equal(4, off[2][1]);
            Assert.Single(new PacketConverter().ConvertToByteArray(packets, false));
            // Nothing lit: everything goes black (go dark).
            var dark = new PacketConverter().ConvertToByteArray(new Packets(), true);
            Assert.Equal(new byte[] { 0, 3, 1, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0 }, dark[0]);
        }

        [Fact]
        public void TesterColourTestIsAMorphToBlackOnAllLedsThenALoop()
        {
            var commands = new PacketConverter().ConvertToByteArray(ActionEnum.FadeToFinal, 1, 0, 0xFFFFF, "FF00FF00", "FF000000", true);

            Assert.Equal(2, commands.Count);
            // The mask 0xFFFFF fills the low 20 bits and is written as 0F FF FF; colour strings
            // without a leading # still give green and then black.
            Assert.Equal(new byte[] { 0, 1, 1, 0x0F, 0xFF, 0xFF, 0, 0xFF, 0, 0, 0, 0 }, commands[0]);
            Assert.Equal(PacketConverter.LoopCommand, commands[1][1]);
        }
    }
}
