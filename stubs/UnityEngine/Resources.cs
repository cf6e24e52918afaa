// Stand-in for the Unity engine: only the members that Elravan.Resources calls.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Built-in assets: the files Resources/&lt;path&gt;.txt beside the program.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T) (Object) TextAsset.FromFile(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt"), typeof(T));
        }

        /// <summary>
        /// The stand-in holds nothing to free.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
