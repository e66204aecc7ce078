/*
 * Plain data pair holding a file extension string and an associated name.
 */
namespace Telranix.MediaExpert.Browser.Indexing {
    public sealed class Extension
    {
        public string FileExtension { get; set; }
        public string Name { get; set; }
    }
}
