/*
 * Describes one plug-in entry of the configuration section, with a required key attribute "name"
 * and a required attribute "type". ConfigSectionReader reads these two values to look up
 * parameters and create the plug-in through Activator.CreateInstance. Its custom serialization
 * wraps the attributes in a PlugIn element.
 */
using System.Configuration;
using System.Xml;

namespace GarriVel.CommandCenter.CustomConfigSection
{
    /// <summary>
    /// This class describe an element of the schema
    /// </summary>
    internal class PlugInConfigElement : ConfigurationElement
    {
        internal string _ElementName = "PlugIn";

        public PlugInConfigElement(string name, string type)
        {
            this.Name = name;
            this.ImplementationType = type;
        }

        public PlugInConfigElement(string name)
        {
        }

        public PlugInConfigElement()
        {

        }

        /// <summary>
        /// IsKey makes the name the entry's identity, and
        /// PlugInConfigElementCollection.GetElementKey returns it as the collection key.
        /// </summary>
        [ConfigurationPropertyAttribute("name", IsRequired = true, IsKey=true)]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }
            set
            {
                this["name"] = value;
            }
        }

        [ConfigurationPropertyAttribute("type", IsRequired = true)]
        public string ImplementationType
        {
            get
            {
                return this["type"].ToString();
            }
            set
            {
                this["type"] = value.ToString();
            }
        }

        protected override bool SerializeElement(System.Xml.XmlWriter writer, bool serializeCollectionKey)
        {
            bool writen = false;
            // Called first with a null writer, the base method only reports whether the element
            // has anything to write; if it has nothing, no PlugIn wrapper element is written
            // either.
            if (!base.SerializeElement(null,false))
                return false;
            if (writer != null)
            {
                // The wrapper element is written by hand around the attributes that the base
                // method writes.
                writer.WriteStartElement(_ElementName);
                writen |= base.SerializeElement(writer, false);
                writer.WriteEndElement();
                return writen;
            }
            else
                return writen;
        }
    }
}
