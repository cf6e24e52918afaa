/*
 * Front end that hands out asset handles, either from packages or from Unity built-in Resources,
 * and keeps one current instance. Building a new storage uninitializes the previous one, then
 * takes its place as the static instance, with a package collection made by the given provider.
 * Get sends names that a package lists to that package and caches LocalResource handles for all
 * other names, counting them so that UnloadUnused can drop cache entries without a count. Package
 * loading, unloading and lookups go by package name through the collection.
 */
using System;
using Elravan.Common.Resources;
using Elravan.Log;
using System.Collections.Generic;

namespace Elravan.Resources
{
    public class ResourceStorage:IResourceStorage
    {
        /// <summary>
        /// Instance logs a warning and returns null until a storage has been constructed.
        /// </summary>
        private static volatile ResourceStorage _instance;
        private readonly BundleCollection _bundleCollection;
        /// <summary>
        /// Cached built-in handles by name; each entry holds one handle typed for whatever T was
        /// last requested.
        /// </summary>
        private readonly Dictionary<string, object> _localResources = new Dictionary<string, object>();
        private readonly Dictionary<string, int> _localResourceCounters = new Dictionary<string, int>();

        public static ResourceStorage Instance
        {
            get
            {
                if (_instance == null)
                {
                    Tracer.LogWarning("Resource storage doesnt created. Use Constructor to create it", TagType.RESOURCES);
                }
                return _instance;
            }
        }


        /// <summary>
        /// The previous instance is cleared before this one replaces it, so its packages are
        /// unloaded and its handles disposed.
        /// </summary>
        public ResourceStorage(BundleProvider bundleProvider)
        {
            if (_instance != null)
            {
                _instance.Uninit();
            }
            _bundleCollection = bundleProvider.CreateBundleCollection();
            _instance = this;
        }

        public event Action<Bundle> BundleLoadError;

        public void BundleLoadingError(Bundle bundle)
        {
            if (BundleLoadError != null)
                BundleLoadError(bundle);
        }

        /// <summary>
        /// After this call, UnloadUnused drops every cached local handle, and every package without
        /// keep options releases all its loaded assets, because no counters remain.
        /// </summary>
        public void ClearCounters()
        {
            Tracer.Log("Clearing usage counters", TagType.RESOURCES);
            foreach (var bundle in _bundleCollection)
            {
                bundle.ClearCounters();
            }
            _localResourceCounters.Clear();
        }

        /// <summary>
        /// Packages with KeepLoaded or SpriteAtlas are skipped. Local entries without a counter are
        /// removed only from the cache; they are not disposed. The keys are copied because entries
        /// are removed during the loop.
        /// </summary>
        public void UnloadUnused()
        {
            Tracer.Log("Unloading unused resources", TagType.RESOURCES);
            foreach (var bundle in _bundleCollection)
            {
                if (bundle.Options != null && (bundle.Options.KeepLoaded|| bundle.Options.SpriteAtlas))
                    continue;

                bundle.ClearUnused();
            }
            foreach (var key in new List<string>(_localResources.Keys))
            {
                if(!_localResourceCounters.ContainsKey(key))
                    _localResources.Remove(key);
            }
        }

        /// <summary>
        /// Null or empty names give null. Package assets get a new handle each call; a built-in
        /// asset returns the cached handle of the same type without counting it again.
        /// </summary>
        public IResource<T> Get<T>(string name) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (_bundleCollection.Contains(name))
            {
                return _bundleCollection[name].GetResource<T>(name);
            }
            object cachedResource;
            // A cached handle of another type is replaced and counted again: Get<Texture2D>("a")
            // and then Get<Sprite>("a") leaves the Sprite handle cached with a counter of 2.
            if (_localResources.TryGetValue(name, out cachedResource) && cachedResource is IResource<T>)
            {
                return (IResource<T>) cachedResource;
            }
            var localResource = new LocalResource<T>(name);
            // Disposing the handle removes both the cache entry and the counter entry for its
            // name.
            localResource.Disposed += RemoveLocalResource;
            _localResources[name] = localResource;
            if (!_localResourceCounters.ContainsKey(name))
            {
                _localResourceCounters[name] = 0;
            }
            _localResourceCounters[name]++;
            return localResource;
        }

        private void RemoveLocalResource(string assetName)
        {
            _localResources.Remove(assetName);
            _localResourceCounters.Remove(assetName);
        }

        /// <summary>
        /// bundleName must name a known package, because GetBundleByName returns null otherwise.
        /// </summary>
        public void LoadBundle(string bundleName, Action<string> bundleLoaded, Action<string, float> bundleLoading)
        {
            var bundle = _bundleCollection.GetBundleByName(bundleName);
            bundle.Load(bundleLoaded, bundleLoading);
        }

        public void UnLoadBundle(string bundleName)
        {
            if (_bundleCollection != null)
            {
                var bundle = _bundleCollection.GetBundleByName(bundleName);
                if (bundle != null)
                {
                    bundle.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the package's own list, so changes made to it change the package; the name must
        /// be known.
        /// </summary>
        public List<string> GetBundleResourcesList(string bundleName)
        {
            var bundle = _bundleCollection.GetBundleByName(bundleName);
            return bundle.Resources;
        }

        public override string ToString()
        {
            return _bundleCollection.ToString();
        }

        public void Uninit()
        {
            _bundleCollection.Clear();
            _localResources.Clear();
            _localResourceCounters.Clear();
        }

        /// <summary>
        /// Unknown package names give 0.
        /// </summary>
        public long GetBundleSize(string bundleName)
        {
            var bundle = _bundleCollection.GetBundleByName(bundleName);
            return bundle != null ? bundle.Size : 0;
        }

        /// <summary>
        /// The asset name must belong to a package, because the indexer returns null otherwise.
        /// </summary>
        public string GetBundleByResourceName(string name)
        {
            return _bundleCollection[name].Name;
        }

        /// <summary>
        /// Unknown package names give null.
        /// </summary>
        public string GetBundleUrl(string bundleName)
        {
            var bundle = _bundleCollection.GetBundleByName(bundleName);
            return bundle != null ? bundle.Url : null;
        }
    }
}
