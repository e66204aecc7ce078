using System;
using System.Windows;

namespace Telranix.Core
{
    /// <summary>
    /// Handler signature for load completion, taking the sender and a LoadCompletedEventArgs.
    /// </summary>
    public delegate void LoadCompletedEventHandler(object sender, LoadCompletedEventArgs e);

    /// <summary>
    /// Outcome of an AsyncObjectLoader load: the loaded object in Result, as for a file system result.
    /// </summary>
    public class LoadCompletedEventArgs : FileSystemResultEventArgs<object>
    {
        public LoadCompletedEventArgs(object result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState, result)
        {
        }
    }
}
