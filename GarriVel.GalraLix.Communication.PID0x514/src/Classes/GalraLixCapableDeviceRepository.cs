/*
 * Builds one shared device through the plugged-in factory on first read and returns that same
 * device on every later read.
 */
namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    public class GalraLixCapableDeviceRepository
    {
        private static GalraLixCapableDevice instance;

        public static GalraLixCapableDevice Instance
        {
            get
            {
                // A factory plugged in after the first read no longer changes the device returned
                // here.
                if (instance == null)
                {
                    instance = ObjectFactory.NewGalraLixCapableDevice();
                }
                return instance;
            }
        }
    }
}
