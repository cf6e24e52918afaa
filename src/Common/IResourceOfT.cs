using System;

namespace Elravan.Common.Resources
{
    /// <summary>
    /// A handle for one named asset of type T.
    /// </summary>
    public interface IResource<T> : IResource
    {
        /// <summary>
        /// The asset when it is already loaded, else null.
        /// </summary>
        T Asset { get; }

        /// <summary>
        /// Hands the asset to onLoaded once it is loaded.
        /// </summary>
        void GetAsset(Action<T> onLoaded);
    }
}
