using GarriVel.GalraLix.Communication.Core.Classes;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    /// <summary>
    /// HID access to this board: the lighting boards' driver with this board's IDs and its own
    /// connection state.
    /// </summary>
    public class Hid : LightingBoardHid<Hid>
    {
        public Hid() : base(DeviceSettings.ProductId, DeviceSettings.BootLoaderId)
        {
        }
    }
}
