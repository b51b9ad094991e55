/*
 * Packs a 12-byte command packet into 9 bytes. The first six bytes are copied, and the last six
 * are merged in pairs, keeping only their high nibbles.
 */
namespace GarriVel.MasterIOBoard.Communication.Core
{
    public static class PackageTranslator
    {
        public static byte[] FromExplicit12CommandsToOptimized9CommandsFormat(byte[] entry)
        {
            byte[] result = new byte[9];

            System.Array.Copy(entry, 0, result, 0, 6);

            // Example: entry[6]=0xA3 and entry[7]=0x5C give 0xA5, and the low nibbles 3 and C are
            // dropped. The entry must hold at least 12 bytes.
            result[6] = (byte)(entry[6] & 0xF0);
            result[6] |= (byte)(entry[7] >> 4);

            result[7] = (byte)(entry[8] & 0xF0);
            result[7] |= (byte)(entry[9] >> 4);

            result[8] = (byte)(entry[10] & 0xF0);
            result[8] |= (byte)(entry[11] >> 4);

            return result;
        }
    }
}
