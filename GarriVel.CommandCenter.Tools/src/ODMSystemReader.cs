/*
 * Contract that exposes the ODMName value as a string.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface ODMSystemReader
    {
        string ODMName { get; }
    }
}
