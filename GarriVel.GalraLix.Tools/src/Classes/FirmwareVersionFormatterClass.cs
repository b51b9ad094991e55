/*
 * Formats an integer version as major and two-digit minor: 105 gives "1.05".
 */
namespace GarriVel.GalraLix.Tools.Classes
{
    public class FirmwareVersionFormatterClass : FirmwareVersionFormatter
    {
        public string ToString(int version)
        {
            return string.Format("{0}.{1:00}", version / 100, version % 100);
        }
    }
}
