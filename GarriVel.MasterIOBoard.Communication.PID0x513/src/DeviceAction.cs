/*
 * Kinds of device events queued for the connection worker thread.
 */
namespace GarriVel.MasterIOBoard.Communication.PID0x513
{
    public enum DeviceAction
    {
        None,
        Connected,
        Disconnected
    }
}
