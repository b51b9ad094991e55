/*
 * Contract returning an integer keyboard value; the WMI reader gives 1 or 0.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface GalraLixKeyBoardReader
    {
        int GetKeyBoardValue();
    }
}
