/*
 * Gives typed access to the viewer's localized strings through one resource manager that is
 * created on first use.
 */
namespace Telranix.MediaExpert.Viewer.Properties
{
    /// <summary>The viewer's strings, from Properties/Resources.resx.</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is built once, on the first read, and then reused.
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Telranix.MediaExpert.Viewer.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static string Photos
        {
            // ResourceManager.GetString returns null when the resources have no "Photos" entry.
            get { return ResourceManager.GetString("Photos"); }
        }
    }
}
