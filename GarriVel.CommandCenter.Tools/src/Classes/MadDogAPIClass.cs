using System.Runtime.InteropServices;
using GarriVel.Tools.CCMadDog.COM;

namespace GarriVel.CommandCenter.Tools.Classes
{
    /// <summary>
    /// The MadDog COM server: each call asks the driver DLL through the readers that wrap it.
    /// </summary>
    [ComVisible(true),
    Guid("1D388A5D-BBBB-4b93-B781-901B3179822A"),
    ClassInterface(ClassInterfaceType.None)]
    public class MadDogAPIClass : MadDogAPI
    {
        public int GetKeyboardValue()
        {
            return new QuantaKeyboardReader().GetKeyBoardValue();
        }

        public int GetStealthMode()
        {
            return new GarriVel.CommandCenter.Tools.QuantaStealthModeReader().GetStealthMode();
        }
    }
}
