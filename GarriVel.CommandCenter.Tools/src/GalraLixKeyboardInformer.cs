/*
 * Decides whether an illuminated keyboard is present by trying three sources in order and stopping
 * at the first that says yes. The sources are the IsKeyboardIlluminated app setting, a nonzero
 * registry value, and then a nonzero value from the platform keyboard reader.
 */
using System;
using System.Configuration;
using GarriVel.CommandCenter.Tools.Classes;

namespace GarriVel.CommandCenter.Tools {
    public class GalraLixKeyboardInformer {
        private readonly GalraLixKeyBoardReader keyboardReader;
        private readonly GalraLixKeyBoardReader registryReader;

        public GalraLixKeyboardInformer() {
            // Both readers are built by ObjectFactory when the object is constructed. The kind of
            // the first reader depends on that factory.
            keyboardReader = ObjectFactory.NewGalraLixKeyBoardReader();

            registryReader = ObjectFactory.NewRegistryGalraLixKeyboardReader();
        }

        public bool IsPresent() {
            if (IsPredefinedInAppSettings) {
                return true;
            }

            if (IsDefinedInRegistry) {
                return true;
            }

            try {
                return keyboardReader.GetKeyBoardValue() != 0;
            } catch {
                return false;
            }
        }

        public virtual bool IsPredefinedInAppSettings {
            get {
                string isKeyboardIlluminated = ConfigurationManager.AppSettings["IsKeyboardIlluminated"];
                // Convert.ToBoolean accepts only "true" or "false", ignoring case and surrounding
                // spaces. Any other text throws, and IsPresent does not catch it here.
                return !String.IsNullOrEmpty(isKeyboardIlluminated) && Convert.ToBoolean(isKeyboardIlluminated);
            }
        }

        public virtual bool IsDefinedInRegistry {
            get {
                try {
                    return registryReader.GetKeyBoardValue() != 0;
                } catch {
                    return false;
                }
            }
        }
    }
}
