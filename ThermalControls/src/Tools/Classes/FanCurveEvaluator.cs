using System.Windows;

namespace GarriVel.ThermalControls.Tools.Classes
{
    public static class FanCurveEvaluator
    {
        /// <summary>
        /// The fan percentage (Y) at a temperature (X, °C) on the curve through three points:
        /// straight lines between them, flat before the first and after the last.
        /// </summary>
        public static double EvaluateFromTemperatureInCelsio(Point initial, Point middle, Point last, double temperature)
        {
            if (temperature <= initial.X)
                return initial.Y;
            if (temperature >= last.X)
                return last.Y;
            Point from = temperature < middle.X ? initial : middle;
            Point to = temperature < middle.X ? middle : last;
            return from.Y + (to.Y - from.Y) * (temperature - from.X) / (to.X - from.X);
        }
    }
}
