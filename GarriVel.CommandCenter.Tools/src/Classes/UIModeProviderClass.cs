/*
 * Chooses between the full and lite UI and caches the answer per instance. A registry UIMode value
 * of full or lite, in any case, forces that mode. Any other value, including the default auto,
 * falls back to checking whether the current UI culture name starts with one of seventeen language
 * codes.
 */
using System.Collections.Generic;
using System.Threading;
using GarriVel.Tools;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class UIModeProviderClass : UIModeProvider {
        private static readonly List<string> supportedLanguages = new List<string> {
                                                                                              "ar","da",
                                                                                              "de","es",
                                                                                              "fi","fr",
                                                                                              "it","ja",
                                                                                              "ko","nl",
                                                                                              "no","pt",
                                                                                              "en","ru",
                                                                                              "sv","tr",
                                                                                              "zh"
                                                                                          };

        /// <summary>
        /// This stays null until Mode is first read. If InitUIMode throws, it stays null, and the
        /// next read tries again.
        /// </summary>
        private UIMode? mode;
        public GarriVel.Tools.RegistryService RegistryService { get; set; }

        public UIMode Mode {
            get {
                return (mode ?? (mode = InitUIMode())).Value;
            }
        }

        public UIMode InitUIMode() {
            switch (UIModeBasedOnPredefinedValue.ToLower()) {
                case "full":
                    return UIMode.Full;
                case "lite":
                    return UIMode.Lite;
                default:
                    return UIModeBasedOnSupportedLanguages;
            }
        }

        public virtual string UIModeBasedOnPredefinedValue {
            get {
                // RegistryService must be set before the first read of Mode. "auto" is the default
                // passed to the service, and the value's string form is compared without regard to
                // case.
                return RegistryService.GetRegistryValue("UIMode", "auto").ToString();
            }
        }

        public virtual UIMode UIModeBasedOnSupportedLanguages {
            get {
                string culture = CurrentUICulture;
                // This is a prefix match on the lowercased name: "pt-br" matches "pt" and "en-us"
                // matches "en". "nb-no" matches nothing, and neither does the invariant culture's
                // empty name, so both give Lite.
                bool isInSupportedLanguages = supportedLanguages.Find(culture.StartsWith) != null;

                return isInSupportedLanguages ? UIMode.Full : UIMode.Lite;
            }
        }

        public virtual string CurrentUICulture {
            get {
                return Thread.CurrentThread.CurrentUICulture.Name.ToLower();
            }
        }
    }
}
