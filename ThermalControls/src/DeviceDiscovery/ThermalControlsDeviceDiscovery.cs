using GarriVel.ThermalControls.Communication;

namespace GarriVel.ThermalControls.DeviceDiscovery
{
    /// <summary>
    /// Finds the board that drives the fans, vents and door.
    /// </summary>
    public interface ThermalControlsDeviceDiscovery
    {
        ThermalControlsCapableDevice Device { get; }
    }

    public class ThermalControlsDeviceDiscoveryClass : ThermalControlsDeviceDiscovery
    {
        private ThermalControlsCapableDevice device;

        /// <summary>
        /// Created and connected on first use.
        /// </summary>
        public ThermalControlsCapableDevice Device
        {
            get
            {
                if (device == null)
                {
                    device = ObjectFactory.NewThermalControlsCapableDevice();
                    device.ConnectIfNeeded();
                }
                return device;
            }
        }
    }
}
