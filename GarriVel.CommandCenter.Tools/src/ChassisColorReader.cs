/*
 * Contract that returns the chassis colour as a string.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface ChassisColorReader
    {
        string ReadChassisColor();
    }
}
