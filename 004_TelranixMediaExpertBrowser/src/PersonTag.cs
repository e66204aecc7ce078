/*
 * Tagged person whose id and name are fixed after construction, with a settable thumbnail; only
 * code in this assembly can create one.
 */
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Browser
{
    public sealed class PersonTag
    {
        public readonly long Id;
        public BitmapSource Thumbnail;

        internal PersonTag(long id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Name { get; private set; }
    }
}
