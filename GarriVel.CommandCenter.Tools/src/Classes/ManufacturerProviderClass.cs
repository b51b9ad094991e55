/*
 * Works out the machine's manufacturer. A SystemManufacturer app setting that names a Manufacturer
 * member wins. Otherwise an injected reader decides between Dell and Cyberel, and design mode
 * skips the reader and assumes Cyberel. Any exception along the way makes the Manufacturer
 * property return Unknown.
 */
using System;
using System.Configuration;
using GarriVel.Tools;
using GarriVel.Tools.Classes;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class ManufacturerProviderClass : ManufacturerProvider
    {
        public ManufacturerReader ManufacturerReader { get; set; }

        public Manufacturer Manufacturer
        {
            get
            {
                try
                {
                    Manufacturer predefinedManufacturer = GetPredefinedManufacturer();
                    // Only an Unknown result from the setting falls through to the reader, so a
                    // setting of "Unknown" acts the same as no setting at all.
                    return (predefinedManufacturer != Manufacturer.Unknown) ? predefinedManufacturer : ReadManufacturer();
                }
                catch
                {
                    // do nothing;
                }
                return Manufacturer.Unknown;
            }
        }

        /// <summary>
        /// Returns Unknown when the setting is missing, empty or not a member name. A member name
        /// is parsed back to that member.
        /// </summary>
        public virtual Manufacturer GetPredefinedManufacturer()
        {
            string predefinedManufacturer = ReadManufacturerFromConfig();
            if (string.IsNullOrEmpty(predefinedManufacturer))
            {
                return Manufacturer.Unknown;
            }
            
            try
            {
                // IsDefined compares case-sensitively, so "dell" is rejected here even though the
                // Parse below ignores case, while "Dell" passes.
                if (Enum.IsDefined(typeof(Manufacturer), predefinedManufacturer))
                {
                    return (Manufacturer)Enum.Parse(typeof(Manufacturer), predefinedManufacturer, true);
                }
            }
            catch { }
            return Manufacturer.Unknown;
        }

        public virtual string ReadManufacturerFromConfig()
        {
            // Returns null when the key is absent, which GetPredefinedManufacturer treats as
            // Unknown.
            return ConfigurationManager.AppSettings["SystemManufacturer"];
        }

        public virtual Manufacturer ReadManufacturer()
        {
            // In the designer, WMI is skipped and Cyberel is assumed.
            return IsInDesignMode ? Manufacturer.Cyberel : ReadFromWMI();
        }

        public virtual bool IsInDesignMode {
            get {
                return DesignerProperties.IsInDesignMode;
            }
        }

        public virtual Manufacturer ReadFromWMI() {
            // ManufacturerReader must be set; otherwise the call throws and the Manufacturer
            // property returns Unknown.
            string manufacturerString = ManufacturerReader.Read();
            // Anything other than "dell inc", ignoring case, counts as Cyberel; a null reader
            // result throws and the caller returns Unknown.
            if (manufacturerString.IndexOf("dell inc", StringComparison.InvariantCultureIgnoreCase) <= -1)
            {
                return Manufacturer.Cyberel;
            }
            return Manufacturer.Dell;
        }
    }
}
