/*
 * Base for sources that build a BundleCollection, keeping a remote path and a caller-supplied text
 * buffer for subclasses.
 */
using System.Text;

namespace Elravan.Resources
{
    public abstract class BundleProvider
    {
        protected readonly StringBuilder _content;
        protected readonly string _path;
        public abstract BundleCollection CreateBundleCollection();

        protected BundleProvider(string remotePath, StringBuilder content)
        {
            _content = content;
            _path = remotePath;
        }
    }
}
