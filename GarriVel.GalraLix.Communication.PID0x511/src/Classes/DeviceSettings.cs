namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class DeviceSettings
    {
        /// <summary>
        /// Used to filter HID device events for this board. It differs from the bootloader's
        /// 0x8512.
        /// </summary>
        public const ushort ProductId = 0x511;
        public const ushort BootLoaderId = 0x8512;
    }

    public enum Enums : ushort
    {
        PID_0x511 = DeviceSettings.ProductId
    }

    /// <summary>
    /// Command byte (byte 1) of the board's 9-byte reports.
    /// </summary>
    public enum MCU_Commands : byte
    {
        Start = 0x05,
        Reset = 0x07,
        Timing = 0x0E
    }
}
