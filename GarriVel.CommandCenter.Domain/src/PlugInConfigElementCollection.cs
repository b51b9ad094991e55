/*
 * Holds the PlugIn elements of the plug-ins section as a map keyed by each element's name. The
 * configuration system creates entries through CreateNewElement and accepts only child tags named
 * exactly PlugIn. The public members expose the protected base operations for adding, replacing,
 * finding and removing entries by index or by name.
 */
#region using

using System.Configuration;

#endregion

namespace GarriVel.CommandCenter.Domain
{
    /// <summary>
    /// Represents the COllection of PlugIns in the xml configuration file.
    /// </summary>
    public class PlugInConfigElementCollection : ConfigurationElementCollection
    {
		public PlugInConfigElementCollection()
		{
		}

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // With BasicMap, child tags are recognised through IsElementName below.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PlugInConfigElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PlugInConfigElement)element).Name;
        }

        protected override bool IsElementName(string elementName)
        {
            // The match is case-sensitive, so a tag such as plugin is not read as an entry.
            if (string.IsNullOrEmpty(elementName) || elementName != @"PlugIn")
                return false;
            return true;
        }

        public string AddElementName
        {
            get
            {
                return base.AddElementName;
            }
            set
            {
                base.AddElementName = value;
            }
        }

        public string ClearElementName
        {
            get
            {
                return base.ClearElementName;
            }
            set
            {
                base.ClearElementName = value;
            }
        }

        public string RemoveElementName
        {
            get
            {
                return base.RemoveElementName;
            }
        }

        public int Count
        {
            get
            {
                return base.Count;
            }
        }

        public PlugInConfigElement this[int index]
        {
            get
            {
                return (PlugInConfigElement)BaseGet(index);
            }
            // Setting an index replaces the element there: any existing one is removed first, then
            // the new one is inserted at the same position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Hides the base string indexer; returns null when no element has this name.
        /// </summary>
        public new PlugInConfigElement this[string Name]
        {
            get
            {
                return (PlugInConfigElement)BaseGet(Name);
            }
        }

        public int IndexOf(PlugInConfigElement PluginElement)
        {
            return BaseIndexOf(PluginElement);
        }

        public void Add(PlugInConfigElement PluginElement)
        {
            BaseAdd(PluginElement);
        }

        /// <summary>
        /// Passing false means adding an element whose name is already present does not throw.
        /// </summary>
        protected override void BaseAdd(ConfigurationElement element)
        {
            BaseAdd(element, false);
        }

        public void Remove(PlugInConfigElement PlugInElement)
        {
            // An element not in the collection is ignored; a found one is removed by its name.
            if (BaseIndexOf(PlugInElement) >= 0)
                BaseRemove(PlugInElement.Name);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Remove(string name)
        {
            BaseRemove(name);
        }

        public void Clear()
        {
            BaseClear();
        }

    }

}
