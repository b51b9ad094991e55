/*
 * Internal contract to get, set and hold the stealth mode as integers.
 */
namespace GarriVel.CommandCenter.Tools
{
    interface IStealthModeService
    {
        int GetStealthMode();
        int SetStealthMode();

        int CurrentStealthMode { get; set; }
    }
}
