namespace GarriVel.ThermalControls.Tools
{
    /// <summary>
    /// The controller's settings: polling interval in seconds, the temperature unit and whether it
    /// starts by hand rather than with Windows.
    /// </summary>
    public class SettingsRegistryData
    {
        public int PollingInterval { get; set; }
        public bool TemperatureInCelsius { get; set; }
        public bool ManualStartup { get; set; }
    }
}
