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
}
