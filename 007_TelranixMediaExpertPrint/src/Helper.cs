/*
 * Fetches an application resource keyed by the type's short name, cast to that type.
 */
using System.Windows;

namespace Telranix.MediaExpert.Print
{
    public static class Helper
    {
        public static T GetService<T>() where T : class
        {
            return Application.Current.FindResource(typeof(T).Name) as T;
        }
    }
}
