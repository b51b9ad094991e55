/*
 * A keyboard reader that delegates to the injected Reader, which must be set before
 * GetKeyBoardValue is called.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public class ASUSGalraLixKeyboardReader : GalraLixKeyBoardReader
    {
        public GalraLixKeyBoardReader Reader { get; set; }

        public int GetKeyBoardValue()
        {
            return Reader.GetKeyBoardValue();
        }
    }
}
