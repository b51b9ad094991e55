/*
 * Checks the per-model resources embedded in the resource assembly. Every name that the LED,
 * hot-spot, call-out and mask structures refer to must be a canvas shape of the expected kind.
 * Every theme group must have an LED, and a model's colour list must read in file order. Structure
 * files are read with a forward-only reader, so attribute order is checked the way the editor's
 * loaders meet it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using GarriVel.GalraLix.ModelResources;
using GarriVel.GalraLix.Tools;
using Xunit;

namespace GarriVel.Tests.ModelResources
{
    public class ModelResourcesTests
    {
        /// <summary>
        /// Namespace of the XAML x:Name attribute, which keys the canvas shapes.
        /// </summary>
        private static readonly XNamespace XamlX = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static Stream resource(string model, string file)
        {
            // GetManifestResourceStream returns null for a name that is not embedded, so a missing
            // model file fails at the reader or at Load, not here.
            return Assembly.Load(ApplicationSettings.DllResourceFileName).GetManifestResourceStream(
                string.Format("GarriVel.GalraLix.ModelResources.{0}.{1}", model, file));
        }

        /// <summary>
        /// (GroupID, name) of each element, read attribute by attribute as the editor's loaders do:
        /// a name joins the group read before it.
        /// </summary>
        private static List<KeyValuePair<string, string>> structure(string model, string file, string element, string nameAttribute)
        {
            var entries = new List<KeyValuePair<string, string>>();
            using (var reader = new XmlTextReader(resource(model, file)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.Name != element || !reader.HasAttributes)
                        continue;
                    // groupID is reset for each element, so a name can never borrow the group of
                    // an earlier element.
                    string groupID = null;
                    while (reader.MoveToNextAttribute())
                    {
                        if (reader.Name == "GroupID")
                            groupID = reader.Value;
                        else if (reader.Name == nameAttribute)
                        {
                            // A name before its GroupID fails here: <Led Path="a" GroupID="1"/> is
                            // rejected, while <Led GroupID="1" Path="a"/> yields ("1", "a").
                            Assert.NotNull(groupID);
                            entries.Add(new KeyValuePair<string, string>(groupID, reader.Value));
                        }
                    }
                }
            }
            return entries;
        }

        [Theory]
        [InlineData("M11x")]
        [InlineData("M17x")]
        [InlineData("Tanaris")]
        public void EveryLayoutNameIsAShapeOfTheKindTheEditorTakesAndEveryThemeGroupHasOne(string model)
        {
            Assert.True(ModelValidator.IsSupported(model));
            XElement canvas;
            using (var stream = resource(model, "Canvas.xaml"))
                canvas = XElement.Load(stream);
            // ToDictionary throws on two shapes with the same x:Name, and each lookup below throws
            // if a structure names a shape the canvas lacks, so both count as failures.
            var shapes = canvas.Elements().ToDictionary(e => (string)e.Attribute(XamlX + "Name"), e => e.Name.LocalName);

            var leds = structure(model, "LedsStructure.xml", "Led", "Path");
            Assert.All(leds, led => Assert.Equal("Path", shapes[led.Value]));
            // Hot spots are matched through their Label attribute and must be Label shapes.
            Assert.All(structure(model, "HotSpotStructure.xml", "HotSpots", "Label"), spot => Assert.Equal("Label", shapes[spot.Value]));
            Assert.All(structure(model, "CallOutsStructure.xml", "CallOut", "Path"), line => Assert.Equal("Path", shapes[line.Value]));
            // A mask that were a Path would be reported to the editor as an LED shape.
            Assert.All(structure(model, "MaskStructure.xml", "Mask", "Mask"), mask => Assert.NotEqual("Path", shapes[mask.Value]));

            var theme = new ThemeDataset();
            using (var stream = resource(model, "Theme.xml"))
                theme.ReadXml(stream);
            Assert.Equal(1, theme.Devices.Count);
            Assert.Equal(model, theme.Devices[0].Model);
            // Group IDs as the LED structure spells them; the theme's IDs are turned into strings
            // with ToString before the lookup.
            var ledGroups = leds.Select(led => led.Key).ToList();
            foreach (ThemeDataset.GroupsRow group in theme.Groups)
                Assert.Contains(group.GroupID.ToString(), ledGroups);
        }

        [Fact]
        public void ColourListOfAModelInOrderAndNoneForAModelWithoutData()
        {
            var reader = new ColorListReader();
            var colors = reader.ReadColorList("M11x").Select(color => color.ColorToShow).ToList();
            // M11x has nine colours, checked by the first and last entries in the list's order.
            Assert.Equal(9, colors.Count);
            Assert.Equal("FFFF0000", colors[0]);
            Assert.Equal("FFFFFFFF", colors[8]);
            // A model with no data gives null rather than an empty list.
            Assert.Null(reader.ReadColorList(DeviceModels.None.ToString()));
            Assert.False(ModelValidator.IsSupported(DeviceModels.None.ToString()));
        }
    }
}
