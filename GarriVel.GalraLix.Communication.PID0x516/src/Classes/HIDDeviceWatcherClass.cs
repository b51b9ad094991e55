/*
 * Implements the device watcher with empty Start and Stop bodies; DeviceInserted and DeviceRemoved
 * are declared but not raised within this class.
 */
using System.Runtime.CompilerServices;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public class HIDDeviceWatcherClass : HIDDeviceWatcher
    {
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public event DeviceChangedEventHandle DeviceInserted;

        public event DeviceChangedEventHandle DeviceRemoved;
    }
}
