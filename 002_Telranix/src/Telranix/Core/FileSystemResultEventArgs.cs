/*
 * Completion arguments for the asynchronous file system calls. AsyncCompletedEventArgs supplies
 * the error, cancelled flag and user state, and this class adds a settable typed Result. The
 * delegate is the callback signature those calls take.
 */
using System;
using System.ComponentModel;

namespace Telranix.Core
{
    public delegate void FileSystemResultEventHandler<T>(object sender, FileSystemResultEventArgs<T> e);

    public class FileSystemResultEventArgs<T> : AsyncCompletedEventArgs
    {
        #region Initialization

        public FileSystemResultEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }

        public FileSystemResultEventArgs(Exception error, bool cancelled, object userState, T result)
            : base(error, cancelled, userState)
        {
            Result = result;
        }
        #endregion

        public T Result { get; set; }
    }
}
