/*
 * Outcome of a synchronous file system call: an error fixed at construction and a settable Result.
 * HasError is true exactly when that error is non-null. The one-argument constructor leaves Result
 * at its default.
 */
using System;

namespace Telranix.Core
{
    public class FileSystemResult<T> : EventArgs
    {
        private Exception _error;

        #region initialization
        public FileSystemResult(Exception error)
        {
            _error = error;
        }

        public FileSystemResult(Exception error, T result)
        {
            _error = error;
            Result = result;
        }
        #endregion

        public bool HasError
        {
            get { return _error != null; }
        }

        public Exception Error
        {
            get { return _error; }
        }

        public T Result { get; set; }
    }
}
