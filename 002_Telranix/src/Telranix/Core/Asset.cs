/*
 * Base class that gives asset types the content root URL, read from application settings on every
 * access.
 */
namespace Telranix.Core
{
    public class Asset
    {
        protected static string UriRoot { get { return Properties.Settings.Default.ContentUrl; } }
    }
}
