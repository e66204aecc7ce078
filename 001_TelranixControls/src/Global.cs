using System;
using Telranix.Core;

namespace Telranix.Controls
{
    /// <summary>
    /// Pack URIs of this assembly's resources.
    /// </summary>
    internal static class Global
    {
        public static Uri MakePackUri(string relativeFile)
        {
            return UriHelper.MakePackUri(relativeFile, typeof(Global).Assembly);
        }
    }
}
