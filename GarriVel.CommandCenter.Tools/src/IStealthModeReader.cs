/*
 * Contract that reads the current stealth mode as an integer value.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface IStealthModeReader
    {
        int GetStealthMode();
    }
}
