/*
 * Defines the configuration section that ConfigSectionReader loads from the Cyberel_Plug_Ins group
 * to get the plug-in list. Its PlugIns collection holds the PlugIn entries. Every read or write of
 * the section is also traced to the console.
 */
using System;
using System.Configuration;

namespace GarriVel.CommandCenter.CustomConfigSection
{
    /// <summary>
    /// ConfigurationSection describes a section that has elements and/or collections of elements as child nodes 
    /// http://msdn.microsoft.com/en-us/library/system.configuration.configurationsection(v=VS.90).aspx
    /// </summary>
    internal class PlugInConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// It is never changed after construction, so both trace lines below are always written.
        /// </summary>
        private bool _displayIt = true;

        public PlugInConfigurationSection()
        {
        }

        /// <summary>
        /// An empty name together with IsDefaultCollection lets the PlugIn elements sit directly
        /// inside the section, with no wrapping collection element.
        /// </summary>
        [ConfigurationPropertyAttribute("", IsDefaultCollection = true)]
        public PlugInConfigElementCollection PlugIns
        {
            get
            {
                return (PlugInConfigElementCollection)base[""];
            }
        }

        protected override ConfigurationElementProperty ElementProperty
        {
            get
            {
                return base.ElementProperty;
            }
        }

        protected override void DeserializeSection(System.Xml.XmlReader reader)
        {
            base.DeserializeSection(reader);
            if (_displayIt)
            {
                Console.WriteLine("PlugInConfigurationSection.DeserializeSection({0}) called",
                reader == null ? "null" : reader.ToString());
            }
        }

        protected override string SerializeSection(ConfigurationElement parentElement,
            string name, ConfigurationSaveMode saveMode)
        {
            string s = base.SerializeSection(parentElement, name, saveMode);
            if (_displayIt)
            {
                Console.WriteLine("PlugInConfigurationSection.SerializeSection({0}, {1}, {2}) called = {3}",
                parentElement.ToString(), name, saveMode.ToString(),s);
            }
            return s;
        }

    }

}
