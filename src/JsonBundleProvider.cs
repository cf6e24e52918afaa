using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Elravan.Resources
{
    /// <summary>
    /// Reads the package list, a JSON array of BundleInfo objects whose Url is relative to the
    /// remote path, and makes one RemoteBundle a package.
    /// </summary>
    public class JsonBundleProvider : BundleProvider
    {
        public JsonBundleProvider(string remotePath, StringBuilder content) : base(remotePath, content)
        {
        }

        public override BundleCollection CreateBundleCollection()
        {
            var collection = new BundleCollection();
            foreach (var info in JArray.Parse(_content.ToString()))
            {
                var bundle = new RemoteBundle((string) info["Name"], Path.Combine(_path, (string) info["Url"]),
                    (int) info["Version"], (string) info["Md5"], info["Resources"].ToObject<List<string>>());
                bundle.Size = (long) info["Size"];
                var options = info["Options"];
                if (options != null)
                {
                    bundle.Options = options.ToObject<BundleOptions>();
                }
                collection.Add(bundle);
            }
            return collection;
        }
    }
}
