using System.Collections.Generic;
using UnityEngine;

namespace Elravan.Resources
{
    /// <summary>
    /// A package read from its Url through the engine's AssetBundle; it is opened on the first
    /// load of the package or of one of its assets.
    /// </summary>
    public class RemoteBundle : Bundle
    {
        private AssetBundle _assetBundle;

        public RemoteBundle(string name, string url, int version, string md5, List<string> resources)
        {
            Name = name;
            Url = url;
            Version = version;
            Md5 = md5;
            Resources = resources;
        }

        /// <summary>
        /// Opens the package if it is not open yet; a package that can't be opened is reported to
        /// the storage, an open one reports progress 1.
        /// </summary>
        public override void LoadingBundle()
        {
            if (_assetBundle == null)
            {
                _assetBundle = AssetBundle.LoadFromFile(Url);
            }
            if (_assetBundle == null)
            {
                ResourceStorage.Instance.BundleLoadingError(this);
                return;
            }
            if (_onBundleLoadingProgress != null)
            {
                _onBundleLoadingProgress(Name, 1f);
            }
        }

        /// <summary>
        /// The callbacks are forgotten once the package is open, so a later load notifies only
        /// its own callers.
        /// </summary>
        protected override void LoadBundle()
        {
            LoadingBundle();
            if (_assetBundle == null)
                return;

            var onBundleLoaded = _onBundleLoaded;
            _onBundleLoaded = null;
            _onBundleLoadingProgress = null;
            if (onBundleLoaded != null)
            {
                onBundleLoaded(Name);
            }
        }

        protected override bool TryLoadNow(IResourceRequest request)
        {
            var asset = LoadAsset(request);
            if (asset == null)
                return false;

            request.ResourceLoaded(asset);
            return true;
        }

        /// <summary>
        /// A request whose asset can't be loaded fails; the others are answered by ApplyRequests.
        /// </summary>
        protected override void LoadResources()
        {
            LoadingBundle();
            foreach (var request in new List<IResourceRequest>(_requestList))
            {
                if (LoadAsset(request) == null)
                {
                    request.LoadingFailed();
                }
            }
            ApplyRequests();
        }

        protected override void UnloadBundle(bool unloadAllLoadedObjects)
        {
            if (_assetBundle != null)
            {
                _assetBundle.Unload(unloadAllLoadedObjects);
                _assetBundle = null;
            }
        }

        /// <summary>
        /// The asset already loaded, else the one read from the open package and kept; null when
        /// neither is there.
        /// </summary>
        private UnityEngine.Object LoadAsset(IResourceRequest request)
        {
            UnityEngine.Object asset;
            if (_loadedResources.TryGetValue(request.ResourceName, out asset))
                return asset;
            if (_assetBundle == null)
                return null;

            asset = _assetBundle.LoadAsset(request.ResourceName, request.ResourceType);
            if (asset != null)
            {
                _loadedResources[request.ResourceName] = asset;
            }
            return asset;
        }
    }
}
