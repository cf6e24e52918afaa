/*
 * Describes a package: its name, location, version, hash string, listed asset names and size, plus
 * options that Bundle and ResourceStorage check before unloading it.
 */
using System.Collections.Generic;

namespace Elravan.Resources
{
    public class BundleInfo
    {
        public string Name { get; protected set; }
        public string Url { get; protected set; }
        public int Version { get; protected set; }
        public string Md5 { get; protected set; }
        public List<string> Resources { get; protected set; }
        public BundleOptions Options { get; set; }
        public long Size { get; set; }
    }

    public class BundleOptions
    {
        public bool KeepLoaded { get; set; }
        public bool SpriteAtlas { get; set; }    
    }

}
