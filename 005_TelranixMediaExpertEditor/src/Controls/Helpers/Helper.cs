using System.Windows;

namespace Telranix.MediaExpert.Editor.Controls.Helpers
{
    /// <summary>
    /// Finds the editor's services: the application resource keyed by the service's type name (see
    /// Themes/EditorResources.xaml).
    /// </summary>
    public static class Helper
    {
        public static T GetService<T>() where T : class
        {
            var application = Application.Current;
            return application == null ? null : application.TryFindResource(typeof(T).Name) as T;
        }
    }
}
