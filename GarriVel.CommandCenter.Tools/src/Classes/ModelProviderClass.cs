/*
 * Exposes model names from two injected readers, one for WMI and one for the registry. Each
 * property calls its reader again on every read, with no caching and no fallback between them.
 */
using GarriVel.Tools;
using GarriVel.Tools.Classes;

namespace GarriVel.CommandCenter.Tools.Classes {
    public class ModelProviderClass : ModelProvider {
        public ModelReader WMIModelReader { get; set; }
        public ModelReader RegistryModelReader { get; set; }

        public string FromWMI {
            get {
                return WMIModelReader.Read();
            }
        }

        public string FromRegistry {
            get {
                return RegistryModelReader.Read();
            }
        }
    }
}
