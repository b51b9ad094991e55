/*
 * UI modes, with Full as the default value, and a provider that exposes the current mode.
 */
namespace GarriVel.CommandCenter.Tools
{
    public enum UIMode
    {
        Full,
        Lite
    }
    
    public interface UIModeProvider
    {
        UIMode Mode { get; }
    }
}
