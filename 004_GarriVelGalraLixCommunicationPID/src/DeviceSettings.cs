namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class DeviceSettings
    {
        /// <summary>
        /// Used to filter HID device events for this board. It differs from the bootloader's
        /// 0x8512.
        /// </summary>
        public const ushort ProductId = 0x511;
    }
}
