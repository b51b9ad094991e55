/*
 * Describes the chassis board (product 0x511) as a device whose operations all come from the parts
 * held by its base class. This class adds identity properties and model writing. ProductId prints
 * the product ID as four hex digits, so 0x511 gives "0511". Description joins the model with the
 * device type.
 */
using GarriVel.CommandCenter.Tools;
using GarriVel.GalraLix.Communication.Core;
using GarriVel.GalraLix.Communication.Core.Classes;
using GarriVel.MasterIOBoard.Communication;
using System;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    /// <summary>
    /// Device class for product 0x511, the board built into the chassis; its model is the
    /// computer's model as WMI reports it.
    /// </summary>
    public class GalraLixCapableDeviceClass : GalraLixCapableDeviceBase, GalraLixCapableDevice, LightColorController, PersistentDataReader, PersistentDataWriter, FirmwareUpgrader, ConnectionController, IDisposable
    {
        public ModelParser ModelParser { get; set; }
        public ModelProvider ModelProvider { get; set; }
        public DeviceType DeviceType => DeviceType.BusGift;
        public string ProductId => string.Format("{0:X4}", DeviceSettings.ProductId);
        public string Model => ModelProvider.FromWMI;
        public string Description => string.Format("{0} {1}", Model, DeviceType);

        public bool IsPresent { get; set; }
        public bool IsInstalled { get; set; }

        /// <summary>
        /// Each step runs only if the one before it succeeded: connect, reset without lock, then
        /// write the code that ModelParser gives for the name.
        /// </summary>
        public bool WriteModel(string modelName)
        {
            return ConnectIfNeeded()
            && Reset(ResetModifiers.NoLock)
            && PersistentDataWriter.WriteModel(ModelParser.ModelCodeFor(modelName));
        }
    }
}
