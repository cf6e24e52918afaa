/*
 * Base class for asset packages that hands out counted resource handles, queues their load
 * requests and unloads the package once no handle is left. GetResource counts the name, creates a
 * Resource<T> and wires its Disposed and ResourceRequest events back into this class. If
 * TryLoadNow succeeds, the handle is tracked at once; otherwise it waits until its GetAsset raises
 * ResourceRequest, which queues it and schedules LoadResources on the update provider.
 * ApplyRequests hands each queued request the asset stored under its name in _loadedResources.
 * Disposing the last tracked handle unloads the package unless its options say to keep it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elravan.Common;
using Elravan.Common.Resources;
using Elravan.Log;
using UnityEngine;

namespace Elravan.Resources
{
    public abstract class Bundle: BundleInfo
    {
        /// <summary>
        /// Handles this package currently tracks; when ResourceDisposed empties this list, the
        /// package unloads unless Options keep it.
        /// </summary>
        protected readonly List<IResource> _outerResources = new List<IResource>();
        /// <summary>
        /// Assets already loaded, keyed by asset name; ApplyRequests resolves requests only against
        /// these keys.
        /// </summary>
        protected readonly Dictionary<string, UnityEngine.Object> _loadedResources = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Number of GetResource calls per asset name. This class never decrements it; only
        /// ClearCounters or Clear reset it, and ClearUnused treats a missing or zero entry as
        /// unused.
        /// </summary>
        protected readonly Dictionary<string, int> _counters = new Dictionary<string, int>();
        /// <summary>
        /// Handles waiting for their asset, in the order they raised ResourceRequest.
        /// </summary>
        protected readonly List<IResourceRequest> _requestList = new List<IResourceRequest>();

        protected int _errorCode = -1;

        protected abstract void UnloadBundle(bool unloadAllLoadedObjects);
        protected abstract void LoadResources();
        protected abstract void LoadBundle();
        protected abstract bool TryLoadNow(IResourceRequest request);

        protected System.Action<string> _onBundleLoaded;
        protected System.Action<string, float> _onBundleLoadingProgress;

        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }
        }

        protected Bundle()
        {
            Resources = new List<string>();
        }

        /// <summary>
        /// Callbacks are added with +=, so callbacks from earlier calls still fire after a later
        /// call. The package load itself runs later, when the update provider calls LoadBundle.
        /// </summary>
        internal void Load(System.Action<string> onBundleLoaded, System.Action<string, float> onBundleLoadingProgress)
        {
            if (onBundleLoaded != null)
            {
                _onBundleLoaded += onBundleLoaded;
            }
            if (onBundleLoadingProgress != null)
            {
                _onBundleLoadingProgress += onBundleLoadingProgress;
            }
            UpdateProvider.Instance.SubscribeUpdate(LoadBundle, false);
        }

        public abstract void LoadingBundle();

        /// <summary>
        /// Removes loaded assets whose counter is missing or zero and disposes the tracked handles
        /// of those names. The ToList snapshots are needed because each Dispose calls back into
        /// ResourceDisposed, which edits _outerResources and may unload the whole package.
        /// </summary>
        public virtual void ClearUnused()
        {
            var unusedResources = _loadedResources.Keys.Where(assetName => !_counters.ContainsKey(assetName) || _counters[assetName] == 0).ToList();
            foreach (var assetName in unusedResources)
            {
                _loadedResources.Remove(assetName);
                var unusedOuters = _outerResources.Where(r => r.ResourceName == assetName).ToList();
                foreach (var unusedOuter in unusedOuters)
                {
                    unusedOuter.Dispose();
                }
            }
        }

        public virtual void Clear()
        {
            // Copy first, because each Dispose calls ResourceDisposed, which removes the handle
            // from _outerResources during the loop.
            var outerResources = new List<IResource>(_outerResources);
            foreach (var outer in outerResources)
            {
                outer.Dispose();
            }
            _outerResources.Clear();
            _requestList.Clear();
            _counters.Clear();
            Unload();
        }

        internal void ClearCounters()
        {
            _counters.Clear();
        }

        /// <summary>
        /// Each call adds one to the name's counter and returns a new handle, e.g. two calls for
        /// "hero" leave the counter at 2 with two separate handles. The handle is tracked here only
        /// if TryLoadNow accepts it; otherwise tracking starts when its GetAsset raises
        /// ResourceRequest.
        /// </summary>
        internal IResource<T> GetResource<T>(string name) where T: UnityEngine.Object
        {
            if (! _counters.ContainsKey(name))
            {
                _counters[name] = 0;
            }
            _counters[name]++;
            var resource = new Resource<T>(name);
            resource.Disposed += ResourceDisposed;
            resource.ResourceRequest += ResourceRequest;
            if(TryLoadNow(resource))
            {
                _outerResources.Add(resource);
            }
            return resource;
        }

        /// <summary>
        /// Runs in two passes so that _requestList is not changed while it is being enumerated. A
        /// callback that throws does not stop delivery to the remaining requests; after all of
        /// them, only the last exception caught is rethrown.
        /// </summary>
        protected void ApplyRequests()
        {
            var resolvedList = new List<IResourceRequest>();
            Exception exception = null;
            // Collect resolved requests
            foreach (var request in _requestList)
            {
                if (_loadedResources.ContainsKey(request.ResourceName))
                {
                    resolvedList.Add(request);
                }
            }

            // Resolve resolved requests
            foreach (var request in resolvedList)
            {
                //remove request from the list
                _requestList.Remove(request);
                try
                {
                    request.ResourceLoaded(_loadedResources[request.ResourceName]);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }
            if(exception!=null)
            {
                throw exception;
            }
        }

        private void Unload()
        {
            _loadedResources.Clear();
            UnloadBundle(true);
        }

        /// <summary>
        /// Unsubscribes first so this handle reports back only once. When the last tracked handle
        /// is gone, the package unloads unless SpriteAtlas or KeepLoaded is set.
        /// </summary>
        private void ResourceDisposed<T>(Resource<T> disposed) where T : UnityEngine.Object
        {
            disposed.Disposed -= ResourceDisposed;
            disposed.ResourceRequest -= ResourceRequest;
            if (_outerResources.Contains(disposed))
            {
                _outerResources.Remove(disposed);
            }
            if (_requestList.Contains(disposed))
            {
                _requestList.Remove(disposed);
            }
            if (_outerResources.Count == 0)
            {
                if (Options != null && (Options.SpriteAtlas || Options.KeepLoaded))
                    return;

                Unload();
            }
        }

        /// <summary>
        /// Starts tracking the handle if needed, queues it and asks the update provider to run
        /// LoadResources.
        /// </summary>
        private void ResourceRequest<T>(Resource<T> resource) where T : UnityEngine.Object
        {
            if (!_outerResources.Contains(resource))
            {
                _outerResources.Add(resource);
            }
            _requestList.Add(resource);
            UpdateProvider.Instance.SubscribeUpdate(LoadResources, false);
        }
    }
}
