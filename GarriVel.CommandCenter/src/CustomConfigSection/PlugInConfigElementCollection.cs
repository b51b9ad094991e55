/*
 * Holds the PlugIn entries of the plug-in section as a BasicMap keyed by each entry's name. It
 * creates a PlugInConfigElement for every accepted child element the configuration system reads.
 * The typed indexers, Add, Remove and Clear wrap the protected base members, so callers such as
 * ReadPlugIns can walk the entries with foreach and code can edit them.
 */
using System.Configuration;

namespace GarriVel.CommandCenter.CustomConfigSection
{
    /// <summary>
    /// This is a typed Collection property
    /// </summary>
    internal class PlugInConfigElementCollection : ConfigurationElementCollection
    {
        public PlugInConfigElementCollection()
        {

        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // With BasicMap, entries appear as bare child elements rather than add, remove and
                // clear directives, which is why IsElementName decides which child names count.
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
            // Only "PlugIn" is accepted, matched case-sensitively; a child element with any other
            // name is not treated as an entry.
            if (string.IsNullOrEmpty(elementName) || elementName != "PlugIn")
                return false;
            else
                return true;
        }

        public new string AddElementName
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

        public new string ClearElementName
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

        public new string RemoveElementName
        {
            get
            {
                return base.RemoveElementName;
            }
        }

        public new int Count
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
            set
            {
                // Setting an index replaces the entry already there and inserts the new one at the
                // same position.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }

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

        protected override void BaseAdd(ConfigurationElement element)
        {
            // throwIfExists is passed as false, so adding an entry whose name is already present
            // does not raise an exception.
            BaseAdd(element, false);
        }

        public void Remove(PlugInConfigElement PlugInElement)
        {
            // An element that is not in the collection is ignored; one that is found is removed by
            // its name key.
            if (BaseIndexOf(PlugInElement) >= 0)
                BaseRemove(PlugInElement.Name);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public new void Remove(string name)
        {
            BaseRemove(name);
        }

        public void Clear()
        {
            BaseClear();
        }
    }
}
