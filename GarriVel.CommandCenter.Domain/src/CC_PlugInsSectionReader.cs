/*
 * Loads command-center plug-ins from the executable's configuration file. ConfigSectionReader
 * opens that file once into a static field shared by all instances. Every read calls Init first,
 * so no call order is needed. PlugInConfigSectionReader reads the PlugIns section inside its
 * section group and creates one instance per listed element by reflection, passing parameters from
 * the running application when it has any. It keeps the instances that implement
 * ICommandCenterPlugIn and pass the OS-version and UI-mode checks.
 */
using System;
using System.Configuration;
using GarriVel.Tools;
using GarriVel.Tools.Classes;
using GarriVel.CC_PlugIn;

namespace GarriVel.CommandCenter.Domain
{
    public class ConfigSectionReader
    {
        /// <summary>
        /// Opened by the first Init call and reused afterwards by every ConfigSectionReader and
        /// subclass instance.
        /// </summary>
        static Configuration configFile;

        public ConfigSectionReader()
        {
            
        }

        public void Init()
        {
            if (configFile == null)
                configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }
        public ConfigurationSection ReadSection(string sectionName)
        {
            return ReadSection(string.Empty, sectionName);
        }

        /// <summary>
        /// An empty or whitespace group name reads a top-level section; otherwise the section is
        /// looked up inside the named group, and a missing group or section gives null.
        /// </summary>
        public ConfigurationSection ReadSection(string groupName, string sectionName)
        {
            Init();
            ConfigurationSection section = null;
            if (groupName.Trim().Length > 0)
            {
                ConfigurationSectionGroup sectionGroup = ReadSectionGroup(groupName);
                if (sectionGroup != null)
                {
                    section = sectionGroup.Sections[sectionName];
                }
            }
            else
                section = ConfigSectionReader.configFile.Sections[sectionName];
            return section;
        }

        /// <summary>
        /// Returns null when the file has no section groups or none with this name.
        /// </summary>
        public ConfigurationSectionGroup ReadSectionGroup(string groupname)
        {
            Init();
            ConfigurationSectionGroup sectionGroup = null;
            ConfigurationSectionGroupCollection csgc = configFile.SectionGroups;
            if (csgc.Count > 0 && csgc[groupname] != null)
            {
                sectionGroup = csgc[groupname];
            }
            return sectionGroup;
        }
    }

    /// <summary>
    /// Read PlugIns information from App config.
    /// </summary>
    public class PlugInConfigSectionReader : ConfigSectionReader, IPlugInReader
    {
        const string _groupName = "Cyberel_Plug_Ins";
        const string _sectionName = "PlugIns";
        readonly PlugInCollection _plugInCollection;

        //Construstor
        public PlugInConfigSectionReader()
            : base()
        {
            _plugInCollection = new PlugInCollection();
        }

        public PlugInCollection PlugIns
        {
            get { return _plugInCollection; }
        }

        /// <summary>
        /// Returns true when the collection holds at least one plug-in; a missing group or section
        /// leaves the collection unchanged. The collection is never cleared here, so the result
        /// also counts plug-ins added by earlier calls.
        /// </summary>
        public bool ReadPlugIns()
        {
            ConfigurationSection config = ReadSection(_groupName, _sectionName);
            PlugInConfigurationSection _sectionConfig = (PlugInConfigurationSection)config;
            
            if (_sectionConfig != null)
            {

                foreach (PlugInConfigElement pluginElement in _sectionConfig.PlugIns)
                {
                    ICommandCenterPlugIn plugIn = null;
                    // Any exception while looking up parameters or creating the instance, such as
                    // a type name that does not resolve, skips only this element.
                    try
                    {
                        IPlugInParameter[] plugInParams = GetPlugInParameters(pluginElement.Name);
                        Type plugInType = Type.GetType(pluginElement.ImplementationType);
                        object instance;
                        // Without stored parameters the parameterless constructor is used;
                        // otherwise the one-element array is the single constructor argument, so
                        // the type needs a constructor taking IPlugInParameter[].
                        if (plugInParams == null)
                            instance = Activator.CreateInstance(Type.GetType(pluginElement.ImplementationType));
                        else
                            instance = Activator.CreateInstance(Type.GetType(pluginElement.ImplementationType), new object[] { plugInParams });
                        // An instance that does not implement ICommandCenterPlugIn becomes null
                        // here and is skipped.
                        plugIn = instance as ICommandCenterPlugIn;
                    }
                    catch (Exception)
                    {
                        plugIn = null;
                    }
                    if (plugIn != null)
                        if (CanAdd(plugIn))
                            _plugInCollection.Add(plugIn);
                }
            }
            return (_plugInCollection.Count != 0);
        }

        /// <summary>
        /// Rejects a plug-in whose minimum OS version is above the current one, or one without lite
        /// support while the UI runs in Lite mode.
        /// </summary>
        private bool CanAdd(ICommandCenterPlugIn plugIn)
        {
            OSInformer informer = ObjectFactory.NewOSInformer();
            GarriVel.CommandCenter.Tools.UIMode mode = GarriVel.CommandCenter.Tools.Classes.ObjectFactory.NewUIModeProvider().Mode;
            if (informer.CurrentVersion < plugIn.MinOSVersionRequired )
                return false;
            if (mode == CommandCenter.Tools.UIMode.Lite && !plugIn.SupportsLiteUIMode)
                return false;
            return true;
        }

        /// <summary>
        /// The current WPF application must implement CommandCenterAppView; returns null when the
        /// plug-in name is not a key, and a stored value that is not an IPlugInParameter becomes a
        /// null entry.
        /// </summary>
        IPlugInParameter[] GetPlugInParameters(string PlugInName)
        {
            Domain.Views.CommandCenterAppView commandCenterApplication = (Domain.Views.CommandCenterAppView)System.Windows.Application.Current;
            if (commandCenterApplication.Parameters.ContainsKey(PlugInName))
            {
                return new IPlugInParameter[] { commandCenterApplication.Parameters[PlugInName] as IPlugInParameter };
            }
            return null;
        }    
    }//eof class
}//eof namespace
