// Stand-in for WMI (System.Management, which Mono does not implement) as the ZenroRo domain
// queries it through its IWmiAPI: whether a class has instances (hardware requirements of the
// settings catalogue) and the display's brightness methods (idle dimming). Handed in through
// ClassFactory.WmiAPI.
// Settings of the stand-in (environment): WMI_CLASSES, the classes that have an instance,
// comma-separated (default: a laptop, "Win32_Battery,WmiMonitorBrightnessMethods").
// The display's brightness is kept in $GARRIVEL_STUB_DIR/brightness (default
// /tmp/garrivel-stubs): the level last set, or "policy" once brightness is handed back.
using System;
using System.IO;
using GarriVel.ZenroRo.Domain;

namespace GarriVel.Stubs.ZenroRoWmi
{
    public class ZenroRoWmiAPI : IWmiAPI
    {
        static string[] classes
        {
            get { return (Environment.GetEnvironmentVariable("WMI_CLASSES") ?? "Win32_Battery,WmiMonitorBrightnessMethods").Split(','); }
        }

        /// <summary>
        /// Answers "SELECT ... FROM Class ..." by the class named.
        /// </summary>
        public bool HasInstances(string query, string wmiRoot)
        {
            string[] words = query.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            return from >= 0 && from + 1 < words.Length && Array.IndexOf(classes, words[from + 1]) >= 0;
        }

        public IWmiMonitorBrightness getInstanceOfMonitorBrightness()
        {
            return HasInstances("SELECT * FROM WmiMonitorBrightnessMethods", "root\\WMI") ? new MonitorBrightness() : null;
        }

        public static string BrightnessFile
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GARRIVEL_STUB_DIR");
                dir = string.IsNullOrEmpty(dir) ? "/tmp/garrivel-stubs" : dir;
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, "brightness");
            }
        }

        class MonitorBrightness : IWmiMonitorBrightness
        {
            public void setBrightness(int level) { File.WriteAllText(BrightnessFile, level.ToString()); }
            public void restoreBrightness() { File.WriteAllText(BrightnessFile, "policy"); }
        }
    }
}
