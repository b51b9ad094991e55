using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// Static entry points into zenroroapi.dll. The DLL is resolved on first call, so a missing
    /// library fails at that call with DllNotFoundException.
    /// </summary>
    public class NvAPIMap
    {
        [System.Runtime.InteropServices.DllImport("zenroroapi.dll")]
        public static extern NV_STATUS GetStatus();

        [System.Runtime.InteropServices.DllImport("zenroroapi.dll")]
        public static extern bool NVApiInitialize();

        [System.Runtime.InteropServices.DllImport("zenroroapi.dll")]
        public static extern bool PowerMizerSupported();

        [System.Runtime.InteropServices.DllImport("zenroroapi.dll")]
        public static extern void SetPowerMizerInfo(NV_PWR_SOURCE source, NV_SELECT select, NV_LEVEL level);

        [System.Runtime.InteropServices.DllImport("zenroroapi.dll")]
        public static extern NV_LEVEL GetPowerMizerInfo(NV_PWR_SOURCE source, NV_SELECT select);
    }
}
