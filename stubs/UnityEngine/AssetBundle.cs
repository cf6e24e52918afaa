// Stand-in for the Unity engine: only the members that Elravan.Resources calls.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// A package is a folder whose files &lt;asset&gt;.txt are its assets.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly string _path;

        private AssetBundle(string path)
        {
            _path = path;
            name = Path.GetFileName(path);
        }

        /// <summary>
        /// Null when the folder is missing.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            return Directory.Exists(path) ? new AssetBundle(path) : null;
        }

        public Object LoadAsset(string name, Type type)
        {
            return TextAsset.FromFile(Path.Combine(_path, name + ".txt"), type);
        }

        /// <summary>
        /// The stand-in holds nothing to free.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
