namespace GarriVel.ThermalControls.Tools
{
    public static class FanSpeedConvert
    {
        /// <summary>
        /// The rpm at a percentage of the fan's range, e.g. 50 % of 1000..5000 is 3000.
        /// </summary>
        public static ushort PercentageToRPM(ushort minimumRPM, ushort maximumRPM, int percentage)
        {
            return (ushort)(minimumRPM + (maximumRPM - minimumRPM) * percentage / 100);
        }
    }
}
