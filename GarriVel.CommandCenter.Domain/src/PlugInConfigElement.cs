/*
 * Maps one PlugIn element of the configuration file to a required key attribute, name, and a
 * required type attribute holding the implementation type name that the reader resolves with
 * Type.GetType.
 */
#region using

using System.Xml;
using System.Configuration;

#endregion

namespace GarriVel.CommandCenter.Domain
{
    /// <summary>
    /// Represents a plugIns in the xml configuration file.
    /// </summary>
    public class PlugInConfigElement : ConfigurationElement
    {
        internal string _ElementName = @"PlugIn";

        /// <summary>
        /// Default constructor
        /// </summary>
        public PlugInConfigElement()
        {
        }

        public PlugInConfigElement(string name)
        {
        }

        public PlugInConfigElement(string name, string type)
        {
            Name = name;
            ImplementationType = type;
        }


        /// <summary>
        /// Represents the plugins name
        /// </summary>
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get
            {
                return (string)base["name"];
            }
            set
            {
                base["name"] = value;
            }
        }

        [ConfigurationProperty("type", IsRequired = true)]
        public string ImplementationType
        {
            get
            {
                return base["type"].ToString();
            }
            set
            {
                base["type"] = value.ToString();
            }
        }

        /// <summary>
        /// The first base call with a null writer only reports whether there is anything to write,
        /// so an element without content produces no empty tag. With a writer, the attributes are
        /// written between a PlugIn start tag and end tag.
        /// </summary>
        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            bool answer = false;
            if (!base.SerializeElement(null, false))
                return false;

            if (writer != null)
            {
                writer.WriteStartElement(_ElementName);
                answer |= base.SerializeElement(writer, false);
                writer.WriteEndElement();
                return answer;
            }

            return answer;
        }

    }

}
