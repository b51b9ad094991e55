/*
 * Represents the plug-ins configuration section, whose PlugIn elements sit directly inside the
 * section tag as its default collection. Reading and writing are left to the base class, and both
 * overrides add a console trace line. Because _displayIt starts true and nothing in this class
 * changes it, each read and write is traced.
 */
#region using

using System;
using System.Xml;
using System.Configuration;
#endregion

namespace GarriVel.CommandCenter.Domain
{
    /// <summary>
    /// Wrapper to the PlugIns section defined in the configuration
    /// </summary>
    public class PlugInConfigurationSection : ConfigurationSection
    {

        /// <summary>
        /// Switches the console trace in DeserializeSection and SerializeSection on or off.
        /// </summary>
        bool _displayIt = true;
        #region Constructors

        public PlugInConfigurationSection()
        {
        }

        #endregion

        #region Configuration Property Definitions

        /// <summary>
        /// Manage PlugIn element definitions
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public PlugInConfigElementCollection PlugIns
        {
            // The empty property name with IsDefaultCollection lets PlugIn tags appear without a
            // wrapper element.
            get
            {
                return (PlugInConfigElementCollection)base[""];
            }
        } // eof PlugIns

        #endregion

        #region Configuration Implementation

        protected override ConfigurationElementProperty ElementProperty
        {
            get
            {
                return base.ElementProperty;
            } // eof ElementProperty
        } // eof ElementProperty

        protected override void DeserializeSection(XmlReader reader)
        {
            base.DeserializeSection(reader);
            // The trace is written after the base has read the section, so it marks a completed
            // read.
            if (_displayIt)
                Console.WriteLine("PlugInConfigurationSection.DeserializeSection({0}) called", reader == null ? "null" : reader.ToString());
        } // eof Deserialize

        protected override string SerializeSection(
            ConfigurationElement parentElement,
            string name,
            ConfigurationSaveMode saveMode)
        {
            string answer = base.SerializeSection(parentElement, name, saveMode);

            if (_displayIt)
                Console.WriteLine("PlugInConfigurationSection.SerializeSection({0}, {1}, {2}) called = {3}",
                    parentElement.ToString(), name, saveMode.ToString(), answer);

            return answer;
        } // eof SerializeSection

        #endregion
    } // eof class PlugInConfigurationSection
} // eof namespace
