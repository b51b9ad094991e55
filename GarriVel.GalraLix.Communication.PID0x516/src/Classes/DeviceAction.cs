/*
 * Defines the three device states a connection can report: none, connected or disconnected.
 */
namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public enum DeviceAction
    {
        None = 0,
        Connected = 1,
        Disconnected = 2
    }
}
