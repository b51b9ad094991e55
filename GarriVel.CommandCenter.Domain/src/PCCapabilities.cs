/*
 * Reports PC features through one shared check that returns true, so the command-center button and
 * stealth mode are reported as available on every PC.
 */
namespace GarriVel.CommandCenter.Domain
{
    public static class PCCapabilities
    {
        static public bool HasCommandCenterButton
        {
            get
            {
                return isQuickSilverOrDefiant();
            }
        }

        static public bool AllowStealthMode
        {
            get
            {
                return isQuickSilverOrDefiant();
            }
        }

        static bool isQuickSilverOrDefiant()
        {
            return true;
        }
    }//eof class
}//eof namespace
