/*
 * Reads a keyboard status integer, backed by either the registry or a native library.
 */
namespace GarriVel.CommandCenter.Tools
{
    interface IGalraLixKeyBoardReader
    {
        int GetKeyBoardValue();
    }
}
