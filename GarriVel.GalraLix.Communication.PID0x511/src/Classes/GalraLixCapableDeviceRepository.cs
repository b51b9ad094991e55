/*
 * Lazily creates a single device through ObjectFactory on the first Instance read and returns that
 * same object on every later read.
 */
namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class GalraLixCapableDeviceRepository
    {
        private static GalraLixCapableDevice instance;

        public static GalraLixCapableDevice Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ObjectFactory.NewGalraLixCapableDevice();
                }
                return instance;
            }
        }
    }
}
