namespace GarriVel.MasterIOBoard.Communication
{
    public delegate void DeviceChangedEventHandle();

    /// <summary>
    /// Raises DeviceInserted and DeviceRemoved for one board between Start and Stop.
    /// </summary>
    public interface HIDDeviceWatcher
    {
        void Start();
        void Stop();
        event DeviceChangedEventHandle DeviceInserted;
        event DeviceChangedEventHandle DeviceRemoved;
    }
}
