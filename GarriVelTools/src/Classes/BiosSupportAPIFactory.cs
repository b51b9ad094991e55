using System;
using GarriVel.Tools.CCBiosSupport.COM;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// Lazily creates the BIOS-support COM object through the UAC helper and caches it.
    /// </summary>
    public class BiosSupportAPIFactory
    {
        private static readonly UacAPI uacAPI = ObjectFactory.NewUacAPI();

        public static Guid IIDCCBiosSupport = new Guid(Settings.IIDCCBiosSupport);
        public static Guid CLASSIDCCBiosSupport = new Guid(Settings.CLASSIDCCBiosSupport);

        private static BiosSupportAPI instance = null;

        public static BiosSupportAPI Instance
        {
            get
            {
                // A failed creation is not cached, so the next access tries again.
                return instance ?? (instance = uacAPI.getCom<BiosSupportAPI>(CLASSIDCCBiosSupport, IIDCCBiosSupport));
            }
        }
    }
}
