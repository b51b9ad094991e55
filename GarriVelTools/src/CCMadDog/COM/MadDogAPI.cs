using System.Runtime.InteropServices;

namespace GarriVel.Tools.CCMadDog.COM
{
    /// <summary>
    /// The MadDog COM server: keyboard and stealth status of the driver DLL.
    /// </summary>
    [ComVisible(true),
    Guid("1D388A5D-AAAA-4b93-B781-901B3179822A"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface MadDogAPI
    {
        int GetKeyboardValue();
        int GetStealthMode();
    }
}
