/*
 * Reads the BIOS vendor from the local machine hardware description key once, in the constructor,
 * and exposes it as ODMName.
 */
using Microsoft.Win32;
using System;

using GarriVel.Tools.Classes;

namespace GarriVel.CommandCenter.Tools.Classes {
    public class ODMRegistrySystemReader : ODMSystemReader {
        public ODMRegistrySystemReader() {
            try {
                object biosVendor = GarriVel.Tools.Classes.ObjectFactory.NewRegistryService(false, Registry.LocalMachine,
                                                               "Hardware", "Description\\System\\BIOS\\").
                    GetRegistryValue("BIOSVendor");
                // A missing value becomes an empty string. A non-string value, or any registry
                // failure, is caught and leaves the field at its empty initializer.
                this.name = (String)(biosVendor ?? "");
            }
            catch {}
        }

        private readonly String name = "";

        public String ODMName {
            get { return name; }
        }
    }
}
