namespace GarriVel.ZenroRo.Domain
{
    public interface IWmiAPI
    {
        bool HasInstances(string query, string wmiRoot);

        /// <summary>
        /// Null when the display offers no brightness control.
        /// </summary>
        IWmiMonitorBrightness getInstanceOfMonitorBrightness();
    }
}
