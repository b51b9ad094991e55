/*
 * Describes this board to callers, with product id "0514", model "M11x" and description "M11x
 * BusGift", and can store a model name on it.
 */
using GarriVel.GalraLix.Communication.Core;
using GarriVel.GalraLix.Communication.Core.Classes;
using GarriVel.MasterIOBoard.Communication;
using System;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    public class GalraLixCapableDeviceClass : GalraLixCapableDeviceBase, GalraLixCapableDevice, LightColorController, PersistentDataReader, PersistentDataWriter, FirmwareUpgrader, ConnectionController, IDisposable
    {
        public ModelParser ModelParser { get; set; }
        public DeviceType DeviceType => DeviceType.BusGift;
        public string ProductId => string.Format("{0:X4}", DeviceSettings.ProductId);
		public string Model => "M11x";
		public string Description => string.Format("{0} {1}", Model, DeviceType);

		public bool IsPresent { get; set; }
		public bool IsInstalled { get; set; }

        public bool WriteModel(string modelName)
        {
            // The steps short-circuit: if connecting or the NoLock reset returns false, nothing is
            // written. ModelParser must be set, since it turns the name into the stored code.
            return ConnectIfNeeded()
            && Reset(ResetModifiers.NoLock)
            && PersistentDataWriter.WriteModel(ModelParser.ModelCodeFor(modelName));
        }
	}
}
