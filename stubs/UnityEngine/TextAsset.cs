// Stand-in for the Unity engine: only the members that Elravan.Resources calls.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The one kind of asset the stand-in makes: the text of a file.
    /// </summary>
    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Reads the file as a TextAsset named after it; null when the file is missing or the
        /// asked type can't hold a TextAsset.
        /// </summary>
        internal static TextAsset FromFile(string path, Type type)
        {
            if (!File.Exists(path) || !type.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            var asset = new TextAsset(File.ReadAllText(path));
            asset.name = Path.GetFileNameWithoutExtension(path);
            return asset;
        }
    }
}
