/*
 * Reads a shell link's fixed header, skips its item ID list, and takes the local base path from
 * its link info as the target. It then walks the optional strings to pick out the arguments. Each
 * optional block exists only when its bit is set in the flags at byte 20, and the blocks follow a
 * fixed order, so the offset must move past every block that is present. Any other file, or a link
 * that fails to parse, keeps its own path as Target and empty Arguments.
 */
using System;
using System.IO;
using System.Text;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// The program a start-menu entry starts: a shell link's (.lnk) local target path and
    /// arguments, read from its file; any other file is its own target.
    /// </summary>
    public class ShellLink
    {
        private const uint HasLinkTargetIDList = 0x01;
        private const uint HasLinkInfo = 0x02;
        private const uint HasName = 0x04;
        private const uint HasRelativePath = 0x08;
        private const uint HasWorkingDir = 0x10;
        private const uint HasArguments = 0x20;
        private const uint IsUnicode = 0x80;

        public ShellLink(string file)
        {
            Target = file;
            Arguments = string.Empty;
            if (string.Equals(System.IO.Path.GetExtension(file), ".lnk", StringComparison.OrdinalIgnoreCase))
                read(file);
        }

        public string Target { get; private set; }

        public string Arguments { get; private set; }

        private void read(string file)
        {
            try
            {
                var data = File.ReadAllBytes(file);
                // Data shorter than the 76-byte header, or whose first field is not 0x4C (76), is
                // left as a non-link.
                if (data.Length < 76 || BitConverter.ToUInt32(data, 0) != 0x4C)
                    return;
                var flags = BitConverter.ToUInt32(data, 20);
                var offset = 76;
                if ((flags & HasLinkTargetIDList) != 0)
                    offset += 2 + BitConverter.ToUInt16(data, offset);
                if ((flags & HasLinkInfo) != 0)
                {
                    var infoSize = (int)BitConverter.ToUInt32(data, offset);
                    // The local base path offset, read at byte 16 of the link info, counts from
                    // the start of the link info block.
                    var localBasePathOffset = (int)BitConverter.ToUInt32(data, offset + 16);
                    if (localBasePathOffset > 0)
                        Target = readAnsi(data, offset + localBasePathOffset);
                    offset += infoSize;
                }
                var unicode = (flags & IsUnicode) != 0;
                // The strings appear in this order, and each starts with a two-byte character
                // count. In a Unicode link, a count of 5 means 10 bytes, so the offset moves by
                // 12.
                foreach (var flag in new[] { HasName, HasRelativePath, HasWorkingDir, HasArguments })
                {
                    if ((flags & flag) == 0)
                        continue;
                    var count = BitConverter.ToUInt16(data, offset);
                    var length = unicode ? count * 2 : count;
                    var text = unicode ? Encoding.Unicode.GetString(data, offset + 2, length) : Encoding.Default.GetString(data, offset + 2, length);
                    offset += 2 + length;
                    if (flag == HasArguments)
                        Arguments = text;
                }
            }
            catch (Exception)
            {
                // An unreadable link keeps its own file as target, which callers skip.
            }
        }

        private static string readAnsi(byte[] data, int start)
        {
            // Reads up to the next zero byte, or to the end of the data when there is none.
            var end = Array.IndexOf(data, (byte)0, start);
            return Encoding.Default.GetString(data, start, (end < 0 ? data.Length : end) - start);
        }
    }
}
