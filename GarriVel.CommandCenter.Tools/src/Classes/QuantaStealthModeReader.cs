/*
 * Reads the stealth mode from the shared MadDog COM object. Any failure, including a null object,
 * reads as 0.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public class QuantaStealthModeReader : IStealthModeReader
    {
        public int GetStealthMode()
        {
            try
            {
                return MadDogCOM.Instance.GetStealthMode();
            }
            catch
            {
                return 0;
            }
        }
    }
}
