/*
 * Indexes packages and maps each asset name to the first package that lists it. Add registers a
 * package and its names, skipping with a warning any name already claimed. Remove drops only the
 * names that still point to the removed package. Seen as a collection of packages it yields
 * packages; seen as a collection of strings it yields asset names, and the string Add and Remove
 * change nothing.
 */
using System;
using System.Collections.Generic;
using Elravan.Log;

namespace Elravan.Resources
{
    public class BundleCollection : ICollection<Bundle>, ICollection<string>
    {
        /// <summary>
        /// Packages in the order they were added; GetBundleByName searches this list.
        /// </summary>
        private readonly List<Bundle> _bundles = new List<Bundle>();
        /// <summary>
        /// Asset name to owning package; only the first package to list a name is kept.
        /// </summary>
        private readonly Dictionary<string, Bundle> _resourceNameToBundleAssociations = new Dictionary<string, Bundle>();
        /// <summary>
        /// As strings, enumeration yields the mapped asset names, not package names.
        /// </summary>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
           return _resourceNameToBundleAssociations.Keys.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator yields packages, because it calls the public GetEnumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Unknown asset names give null instead of throwing.
        /// </summary>
        internal Bundle this[string resName]
        {
            get
            {
                if (_resourceNameToBundleAssociations.ContainsKey(resName))
                {
                    return _resourceNameToBundleAssociations[resName];
                }
                return null;
            }
        }

        /// <summary>
        /// Linear search that returns the first package whose Name matches, or null.
        /// </summary>
        internal Bundle GetBundleByName(string name)
        {
            foreach (var bundle in _bundles)
            {
                if (bundle.Name == name)
                    return bundle;
            }
            return null;
        }

        /// <summary>
        /// Produces one "asset : package" line per mapped asset name.
        /// </summary>
        public override string ToString()
        {
            var result = string.Empty;
            foreach (var pair in _resourceNameToBundleAssociations)
            {
                result += pair.Key + " : " + pair.Value.Name + Environment.NewLine;
            }
            return result;
        }

        public IEnumerator<Bundle> GetEnumerator()
        {
            return _bundles.GetEnumerator();
        }

        /// <summary>
        /// Adding the same package again does nothing. On shared names the first package wins: if A
        /// and then B both list "icon", "icon" stays mapped to A and B gets a warning.
        /// </summary>
        public void Add(Bundle item)
        {
            if (_bundles.Contains(item))
                return;

            _bundles.Add(item);
            foreach (var resName in item.Resources)
            {
                if (_resourceNameToBundleAssociations.ContainsKey(resName))
                {
                    Tracer.LogWarning("bundle " + item.Name + " include resource which already exist. resource name: " + resName,
                        TagType.RESOURCES);
                    continue;
                }
                _resourceNameToBundleAssociations.Add(resName, item);
            }
        }

        [Obsolete("Use Add(Bundle bundle) for initialize structure")]
        public void Add(string item)
        {
        }

        /// <summary>
        /// Each package's Clear disposes its handles and unloads it before both indexes are
        /// emptied.
        /// </summary>
        public void Clear()
        {
            foreach (var bundle in _bundles)
            {
                bundle.Clear();
            }
            _resourceNameToBundleAssociations.Clear();
            _bundles.Clear();
        }

        public bool Contains(string item)
        {
            return _resourceNameToBundleAssociations.ContainsKey(item);
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            _resourceNameToBundleAssociations.Keys.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Always returns false and leaves the collection unchanged.
        /// </summary>
        [Obsolete("Use Remove(Bundle bundle) for remove")]
        public bool Remove(string item)
        {
            return false;
        }

        public bool Contains(Bundle item)
        {
            return _bundles.Contains(item);
        }

        public void CopyTo(Bundle[] array, int arrayIndex)
        {
            _bundles.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the package's names, but not one that was kept for an earlier package with the
        /// same name.
        /// </summary>
        public bool Remove(Bundle item)
        {
            // Continuing the example: removing A drops "icon" entirely, and B does not take it
            // over even though it lists the name.
            if (!_bundles.Contains(item))
                return false;

            foreach (var resName in item.Resources)
            {
                if (this[resName] == item)
                    _resourceNameToBundleAssociations.Remove(resName);
            }
            _bundles.Remove(item);
            return true;

        }

        public int Count
        {
            get { return _bundles.Count; }
        }

        /// <summary>
        /// As a collection of asset names it counts the names, so that copying it fits them all.
        /// </summary>
        int ICollection<string>.Count
        {
            get { return _resourceNameToBundleAssociations.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }
    }
}
