namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
	public class DeviceSettings
	{
		/// <summary>
		/// BootLoaderId is the product ID the board uses while in bootloader mode.
		/// </summary>
		public const ushort ProductId    = 0x514;
		public const ushort BootLoaderId = 0x8514;
	}

	public enum EGALRALIXV3PRODS
	{
		EGALRALIX_DAWN_VID = 0x187C,
		EGALRALIX_PID_QUICKSILVER = DeviceSettings.ProductId
	}

	/// <summary>
	/// Command byte (byte 1) of the board's 9-byte reports; colour commands (1 to 4) come from the
	/// packets.
	/// </summary>
	public static class CommandID
	{
		public const byte IND_START = 0x05;
		public const byte RESET = 0x07;
		public const byte BULK_START = 0x08;
		public const byte BULK_END = 0x09;
		public const byte READ_DATA = 0x0A;
		public const byte READ_VERSION = 0x0B;
		public const byte SET_DIMLIGTHS = 0x0D;
		public const byte TIMING = 0x0E;
	}
}
