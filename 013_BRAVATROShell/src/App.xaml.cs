using System.Windows;

namespace BRAVATRO.Shell
{
    /// <summary>The program's start: holds the shared commands and services that the windows find by key.</summary>
    public partial class App : Application
    {
    }
}
