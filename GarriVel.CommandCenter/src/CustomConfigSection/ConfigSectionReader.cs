using System;
using System.Configuration;
using GarriVel.CC_PlugIn;
using GarriVel.CommandCenter.Tools;
using GarriVel.Tools;

namespace GarriVel.CommandCenter.CustomConfigSection
{
    /// <summary>
    /// Base class for ConfigSectionReader
    /// </summary>
    internal class ConfigSectionReader
    {
        private static Configuration configFile;
        
        //ctor
        public ConfigSectionReader()
        {

        }

        ///<summary>
        ///Initializes...
        ///</summary>
        public void Init()
        {
            // The configuration is opened once per process and shared by all readers through the
            // static field.
            if(configFile == null)
            {
                configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
        }

        /// <summary>
        /// Reads a section not encapsulated in a group
        /// </summary>
        /// <param name="sectionName">The name of the section</param>
        /// <returns></returns>
        public ConfigurationSection ReadSection(string sectionName)
        {
            return ReadSection(string.Empty, sectionName);
        }

        /// <summary>
        /// Reads a section encapsulated in a group
        /// </summary>
        /// <param name="groupName">The name of the parent group</param>
        /// <param name="sectionName">The name of the section</param>
        /// <returns></returns>
        public ConfigurationSection ReadSection(string groupName, string sectionName)
        {
            Init(); //precondition
            
            ConfigurationSection section = null;

            if(groupName.Trim().Length > 0)
            {
                ConfigurationSectionGroup group = ReadSectionGroup(groupName);
                if (group != null)
                {
                    section = group.Sections[sectionName];
                }
            }
            else
            {
                section = configFile.Sections[sectionName];
            }
            return section;
        }

        /// <summary>
        /// Reads an entire section group
        /// </summary>
        /// <param name="groupname">tThe name of the parent group</param>
        /// <returns></returns>
        public ConfigurationSectionGroup ReadSectionGroup(string groupname)
        {
            Init(); //precondition

            ConfigurationSectionGroup foundGroup = null;

            ConfigurationSectionGroupCollection configSectionCollection = configFile.SectionGroups;

            if (configSectionCollection.Count > 0)
            {
                // Returns null when no group has that name.
                if (configSectionCollection[groupname] != null)
                    foundGroup = configSectionCollection[groupname];
            }
            return foundGroup;

        }
    }

    internal class PlugInConfigSectionReader : ConfigSectionReader, IPlugInReader
    {
        private PlugInCollection _plugInCollection;
        private string _groupName = "Cyberel_Plug_Ins";
        private string _sectionName = "PlugIns";

        public PlugInConfigSectionReader()
        {
            _plugInCollection = new PlugInCollection();
        }

        public PlugInCollection PlugIns
        {
            get { return _plugInCollection; }
        }

        /// <summary>
        /// Elements whose type cannot be resolved or created, or which do not implement
        /// ICommandCenterPlugIn, are skipped without error. Plug-ins needing a newer OS than the
        /// current one are dropped. Returns true only if at least one plug-in was kept; a missing
        /// section gives false.
        /// </summary>
        public bool ReadPlugIns()
        {
            // The direct cast throws if the section exists under another section type.
            PlugInConfigurationSection section = (PlugInConfigurationSection)this.ReadSection(_groupName, _sectionName);
            //Check OS version vs Current OS version and skip the ones which are targeting an OS
            //superior to the current one
            OSInformer osInfo = new OSInformer();
            if (section != null)
            {
                foreach (PlugInConfigElement PlugInConfigElmt in section.PlugIns)
                {
                    ICommandCenterPlugIn plugIn = null;
                    try
                    {
                        IPlugInParameter[] plugParam = GetPlugInParameters(PlugInConfigElmt.Name);
                        Type.GetType(PlugInConfigElmt.ImplementationType); //link with the assembly...
                        // With startup parameters the type needs a constructor taking one
                        // IPlugInParameter[]; without them it needs a parameterless constructor.
                        object obj = plugParam == null ? Activator.CreateInstance(Type.GetType(PlugInConfigElmt.ImplementationType)) : Activator.CreateInstance(Type.GetType(PlugInConfigElmt.ImplementationType), new object[] { plugParam });
                        plugIn = obj as ICommandCenterPlugIn;
                    }
                    catch (Exception)
                    {
                        plugIn = null;
                    }
                    if (plugIn != null)
                    {
                        //Here we add only the Plugin targetting in the current OS
                        if (osInfo.CurrentVersion >= plugIn.MinOSVersionRequired)
                            _plugInCollection.Add(plugIn);
                    }
                }
            } //if (section != null)
            return _plugInCollection.Count > 0;
        }

        /// <summary>
        /// Returns null when no parameter was given for this plug-in name, which selects the
        /// parameterless constructor.
        /// </summary>
        private IPlugInParameter[] GetPlugInParameters(string PlugInName)
        {
            CommandCenterApp app = (CommandCenterApp)(CommandCenterApp.Current);
            if (app.Params.ContainsKey(PlugInName))
            {
                return new IPlugInParameter []{ app.Params[PlugInName] as IPlugInParameter };
            }
            return null;
        }

        

    }
}
