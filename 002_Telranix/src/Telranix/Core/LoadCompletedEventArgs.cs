using System.Windows;

namespace Telranix.Core
{
    /// <summary>
    /// Handler signature for load completion, taking the sender and a LoadCompletedEventArgs.
    /// </summary>
    public delegate void LoadCompletedEventHandler(object sender, LoadCompletedEventArgs e);
}
