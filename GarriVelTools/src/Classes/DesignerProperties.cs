using System.ComponentModel;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// Tells whether the code runs inside a designer rather than in a program.
    /// </summary>
    public static class DesignerProperties
    {
        public static bool IsInDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
