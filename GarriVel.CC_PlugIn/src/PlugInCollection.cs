/*
 * Typed list of plug-ins built on CollectionBase. Every add, insert and remove goes through the
 * base IList, which rejects null items, and lookups compare items with Equals. FindbyName walks
 * the items with the nested enumerator, which wraps the base list's enumerator and casts each
 * item.
 */
using System;
using System.Collections;

namespace GarriVel.CC_PlugIn
{
    public class PlugInCollection : CollectionBase
    {
        public PlugInCollection()
        {
        }

        public PlugInCollection(PlugInCollection value)
        {
            AddRange(value);
        }

        public PlugInCollection(ICommandCenterPlugIn[] value)
        {
            AddRange(value);
        }

        public ICommandCenterPlugIn this[int index]
        {
            get { return ((ICommandCenterPlugIn)(List[index])); }
        }

        public int Add(ICommandCenterPlugIn value)
        {
            // Returns the new item's index; a null item throws ArgumentNullException from
            // CollectionBase validation.
            return (List.Add(value));
        }

        public void AddRange(ICommandCenterPlugIn[] value)
        {
            // A null array throws on Length; items are added one at a time, so when one fails
            // validation the items before it stay added.
            for (int i = 0; (i < value.Length); i = (i + 1))
            {
                Add(value[i]);
            }
        }

        public void AddRange(PlugInCollection value)
        {
            for (int i = 0; (i < value.Count); i = (i + 1))
            {
                Add((ICommandCenterPlugIn)value.List[i]);
            }
        }

        public bool Contains(ICommandCenterPlugIn value)
        {
            return (List.Contains(value));
        }

        public void CopyTo(ICommandCenterPlugIn[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public ICommandCenterPlugIn[] ToArray()
        {
            // Sized to Count so that CopyTo at index 0 fills it exactly: three items give a
            // three-element array.
            ICommandCenterPlugIn[] plugInItems = new ICommandCenterPlugIn[Count];
            CopyTo(plugInItems, 0);
            return (plugInItems);
        }

        public int IndexOf(ICommandCenterPlugIn value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, ICommandCenterPlugIn value)
        {
            List.Insert(index, value);
        }
        public void Remove(ICommandCenterPlugIn value)
        {
            // An item that is not in the list makes CollectionBase throw ArgumentException.
            List.Remove(value);
        }
        public ICommandCenterPlugIn FindbyName(string name)
        {
            foreach (ICommandCenterPlugIn pluginItem in this)
            {
                // CompareTo compares by the current culture and the first match wins; a null name
                // never matches, and an item whose PlugInName is null throws.
                if (pluginItem.PlugInName.CompareTo(name) == 0)
                    return pluginItem;
            }

            return null;
        }

        /// <summary>
        /// Hides the base GetEnumerator, so foreach over this collection gets typed items.
        /// </summary>
        public PlugInCollectionEnumerator GetEnumerator()
        {
            return (new PlugInCollectionEnumerator(this));
        }

        public class PlugInCollectionEnumerator : IEnumerator
        {
            IEnumerator _enumerator;
            IEnumerable _collection;

            public PlugInCollectionEnumerator(PlugInCollection plugIns)
            {
                this._collection = plugIns;
                // Because _collection is typed as IEnumerable, this calls CollectionBase's
                // enumerator instead of recursing into PlugInCollection.GetEnumerator; changing
                // the list during enumeration makes MoveNext throw InvalidOperationException.
                this._enumerator = _collection.GetEnumerator();
            }

            public ICommandCenterPlugIn Current
            {
                get { return ((ICommandCenterPlugIn)(_enumerator.Current)); }
            }

            object IEnumerator.Current
            {
                get { return _enumerator.Current; }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            /// <summary>
            /// The explicit members repeat the public ones, so both paths move the same inner
            /// enumerator.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            void IEnumerator.Reset()
            {
                _enumerator.Reset();
            }
        }
    }
}
