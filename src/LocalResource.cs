using System;
using Elravan.Common.Resources;
using UnityEngine;

namespace Elravan.Resources
{
    /// <summary>
    /// Handle for a built-in asset; the asset is loaded on first read and cached.
    /// </summary>
    public class LocalResource<T>: IResource<T> where T: UnityEngine.Object
    {
        public event Action<string> Disposed;

        public string ResourceName { get; private set; }

        public T Asset
        {
            get { return _asset ?? (_asset = UnityEngine.Resources.Load<T>(ResourceName)); }
        }

        public void GetAsset(Action<T> onLoaded)
        {
            onLoaded.Invoke(Asset);
        }

        private T _asset;

        public LocalResource(string resName)
        {
            ResourceName = resName;
        }

        /// <summary>
        /// GameObjects and components are not unloaded here because UnloadAsset does not accept
        /// them; other assets are released and the handle can load them again.
        /// </summary>
        public void Dispose()
        {
            if (_asset != null
                && _asset.GetType() != typeof(GameObject)
                && !(_asset is Component))
            {
                UnityEngine.Resources.UnloadAsset(_asset);
                _asset = null;
            }
            if (Disposed != null)
            {
                Disposed(ResourceName);
            }
        }
    }
}
