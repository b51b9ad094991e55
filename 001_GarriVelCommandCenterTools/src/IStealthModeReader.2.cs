namespace GarriVel.CommandCenter.Tools
{
    /// <summary>
    /// Reports the stealth mode state as an integer.
    /// </summary>
    public interface IStealthModeReader
    {
        int GetStealthMode();
    }
}
