namespace GarriVel.MasterIOBoard.Communication.PID0x513
{
    public class DeviceSettings
    {
		/// <summary>
		/// 0x513 is 1299, the ID ConnectDevice tries first. 0x8513 is 34067.
		/// </summary>
		public const ushort ProductId = 0x513;

		public const ushort BootLoaderId = 0x8513;

        public const int CritalSectionTimeout = 500;

		public const int DeviceResponseDelay = 400;
			
	}
}
