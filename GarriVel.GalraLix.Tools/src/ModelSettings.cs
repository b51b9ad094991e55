/*
 * Loads an embedded XML table once per process, on first use of the type, and copies one model's
 * attributes into properties. The model name is matched ignoring case, and an unknown model falls
 * back to the entry named exactly "Default". ReadModelDataFor can be called again to switch the
 * same object to another model.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Lighting settings of one laptop model (brightness, go-dark shortcut, tempo range), read
    /// from the ModelSettings.xml table embedded in this assembly.
    /// </summary>
    public class ModelSettings
    {
        /// <summary>
        /// A static initializer, so a missing resource or bad XML makes the type unusable,
        /// surfacing as TypeInitializationException on first use.
        /// </summary>
        private static readonly XElement table = XElement.Load(
            typeof(ModelSettings).Assembly.GetManifestResourceStream("GarriVel.GalraLix.Tools.ModelSettings.xml"));

        public string Model { get; private set; }
        public int MinimumBrightness { get; private set; }
        public int GoDarkShortcutKeyCode { get; private set; }
        public string GoDarkShortcutText { get; private set; }
        public bool SupportGoDark { get; private set; }
        public int DefaultTempo { get; private set; }
        public int MinimumTempo { get; private set; }
        public int MaximumTempo { get; private set; }
        public bool SupportPreview { get; private set; }
        public bool SupportTempo { get; private set; }

        public ModelSettings(string model)
        {
            ReadModelDataFor(model);
        }

        public void ReadModelDataFor(string model)
        {
            // Set before the lookup, so if the lookup or a cast throws, Model already names the
            // new model while the other properties keep their old values.
            Model = model;
            // The first matching element wins. If there is no "Default" entry either, First throws
            // InvalidOperationException.
            var entry = table.Elements("Model").FirstOrDefault(x => string.Equals((string)x.Attribute("Name"), model, StringComparison.OrdinalIgnoreCase))
                        ?? table.Elements("Model").First(x => (string)x.Attribute("Name") == "Default");
            // Explicit casts throw when an attribute is missing (ArgumentNullException) or not a
            // valid number or boolean (FormatException); only GoDarkShortcutText becomes null when
            // missing.
            MinimumBrightness = (int)entry.Attribute("MinimumBrightness");
            GoDarkShortcutKeyCode = (int)entry.Attribute("GoDarkShortcutKeyCode");
            GoDarkShortcutText = (string)entry.Attribute("GoDarkShortcutText");
            SupportGoDark = (bool)entry.Attribute("SupportGoDark");
            DefaultTempo = (int)entry.Attribute("DefaultTempo");
            MinimumTempo = (int)entry.Attribute("MinimumTempo");
            MaximumTempo = (int)entry.Attribute("MaximumTempo");
            SupportPreview = (bool)entry.Attribute("SupportPreview");
            SupportTempo = (bool)entry.Attribute("SupportTempo");
        }
    }
}
