/*
 * Reads the keyboard value from a local machine registry value through the shared registry
 * service.
 */
using GarriVel.Tools.Classes;
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class RegistryGalraLixKeyboardReader : GalraLixKeyBoardReader
    {
        public int GetKeyBoardValue()
        {
            try
            {
                object keyboard = GarriVel.Tools.Classes.ObjectFactory.NewRegistryService(false, Registry.LocalMachine, "Software", "Cyberel\\").GetRegistryValue("GalraLixKeyboard");
                // An absent value gives 0. A value that is not a boxed int fails the cast and also
                // gives 0.
                return keyboard != null ? (int)keyboard : 0;
            }
            catch
            {
                return 0;
            }
        }
    }
}
