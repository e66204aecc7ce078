/*
 * Builds a WPF pack URI for a resource file compiled into an assembly. The URI is made from the
 * assembly's short name, which is the text before the first comma of its full name, followed by
 * ";component/" and the relative file. Short names are cached per assembly in a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows.Resources;

namespace Telranix.Core
{
    public class UriHelper
    {
        public static Uri MakePackUri(string relativeFile, System.Reflection.Assembly assembly)
        {
            string asmName;
            if (!s_assemblyToShortNameDict.TryGetValue(assembly, out asmName))
            {
                asmName = assembly.ToString().Split(',')[0];
                s_assemblyToShortNameDict.Add(assembly, asmName);
            }
            String uriString = @"pack://application:,,,/" + asmName + ";component/" + relativeFile;
            return new Uri(uriString);
        }

        private static Dictionary<System.Reflection.Assembly, string> s_assemblyToShortNameDict = new Dictionary<System.Reflection.Assembly, string>();
    }
}
