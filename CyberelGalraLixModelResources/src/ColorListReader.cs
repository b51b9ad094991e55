using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GarriVel.GalraLix.ModelResources
{
    /// <summary>
    /// A colour the colour wheel offers, as ARGB hex digits ("FFFF0000").
    /// </summary>
    public class ColorData
    {
        public string ColorToShow { get; set; }
    }

    /// <summary>
    /// Reads a model's colour list (its embedded Colors.xml); null for a model without one.
    /// </summary>
    public class ColorListReader
    {
        public List<ColorData> ReadColorList(string model)
        {
            var stream = typeof(ColorListReader).Assembly.GetManifestResourceStream(
                string.Format("GarriVel.GalraLix.ModelResources.{0}.Colors.xml", model));
            if (stream == null)
                return null;
            using (stream)
                return XElement.Load(stream).Elements("Color").Select(x => new ColorData { ColorToShow = (string)x.Attribute("Value") }).ToList();
        }
    }
}
