/*
 * Contract for a pending asset load that a package resolves by name or fails.
 */
using System;
using UnityEngine;

namespace Elravan.Resources
{
    public interface IResourceRequest
    {
        string ResourceName { get; }
        void ResourceLoaded(UnityEngine.Object resource);
        Type ResourceType { get; }
        void LoadingFailed();
    }
}
