/*
 * Reads the keyboard value from the shared MadDog COM object, and returns 0 if creating or calling
 * that object throws.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public class QuantaGalraLixKeyboardReader : GalraLixKeyBoardReader
    {
        public int GetKeyBoardValue()
        {
            try
            {
                return MadDogCOM.Instance.GetKeyboardValue();
            }
            catch
            {
                return 0;
            }
        }
    }
}
