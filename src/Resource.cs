/*
 * Package-backed handle that loads its asset on request and reports its disposal to the owning
 * package. GetAsset stores a single callback and raises ResourceRequest. The package later calls
 * ResourceLoaded, which stores the asset and invokes that callback, or calls LoadingFailed, which
 * disposes the handle. Dispose marks the handle as unusable, raises Disposed and then drops both
 * events.
 */
using System;
using UnityEngine;
using Elravan.Common.Resources;
using Elravan.Log;


namespace Elravan.Resources
{
    partial class Resource<T>: IResource,IResourceRequest, IResource<T> where T: UnityEngine.Object
    {
        /// <summary>
        /// Public delegate fields that the owning package subscribes to; Dispose sets both to null.
        /// </summary>
        public Action<Resource<T>> Disposed;
        public Action<Resource<T>> ResourceRequest;
        private Action<T> _loadSubscriber;
        private bool _disposed;
        private bool _loaded;
        public string ResourceName { get; private set; }
        public Type ResourceType
        {
            get
            {
                return typeof (T);
            }
        }

        public void LoadingFailed()
        {
            Dispose();
        }

        /// <summary>
        /// Keeps the asset, marks the handle loaded and hands the asset to the GetAsset subscriber,
        /// if there is one.
        /// </summary>
        public void ResourceLoaded(UnityEngine.Object resource)
        {
            // The "as" cast gives null when the loaded object is not a T.
            Asset = resource as T;
            _loaded = true;
            if (_loadSubscriber != null)
                _loadSubscriber(Asset);
        }

        internal Resource(string resName)
        {
            ResourceName = resName;
        }

        /// <summary>
        /// Setting Asset here does not set _loaded, so GetAsset still raises a request.
        /// </summary>
        internal Resource(string resName, T resource):this(resName)
        {
            Asset = resource;
        }



        /// <summary>
        /// After loading, a second call only logs an error and never calls its callback. Before
        /// loading, each call replaces the stored callback and raises the request again.
        /// </summary>
        public void GetAsset(Action<T> onLoaded)
        {
            if (_disposed)
                throw new Exception("Try to load disposed object");

            if (onLoaded == null)
                throw new ArgumentException("Null parameter onLoaded");

            if (_loaded)
            {
                Tracer.LogError("Resource already subscribed. Create new one to subscribe again. Or Use Asset property if loaded", TagType.RESOURCES);
                return;
            }
            _loadSubscriber = onLoaded;
            if (ResourceRequest != null)
                ResourceRequest(this);
        }

        public T Asset { get; private set; }

        public void Dispose()
        {
            _disposed = true;
            _loadSubscriber = null;
            Asset = null;
            if (Disposed != null)
            {
                Disposed(this);
            }
            Disposed = null;
            ResourceRequest = null;
        }
    }
}
