/*
 * Creates one shared COM object of type MadDogAPI, by class and interface GUID, through the UAC
 * API. The object is made lazily on the first read of Instance and reused after that.
 */
using System;
using GarriVel.Tools;
using GarriVel.Tools.CCMadDog.COM;
using GarriVel.Tools.Classes;

namespace GarriVel.CommandCenter.Tools.Classes {
    public class MadDogCOM {
        private static readonly UacAPI uacAPI = GarriVel.Tools.Classes.ObjectFactory.NewUacAPI();

        public static Guid IIDCCMadDog = new Guid("1D388A5D-AAAA-4b93-B781-901B3179822A");
        public static Guid CLASSIDCCMadDog = new Guid("1D388A5D-BBBB-4b93-B781-901B3179822A");

        private static MadDogAPI instance = null;

        public static MadDogAPI Instance {
            get {
                // If getCom returns null, the field stays null and the next read tries again.
                return instance ?? (instance = uacAPI.getCom<MadDogAPI>(CLASSIDCCMadDog, IIDCCMadDog));
            }
        }
    }
}
