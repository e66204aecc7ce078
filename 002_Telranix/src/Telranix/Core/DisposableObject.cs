using System;

namespace Telranix.Core
{
    /// <summary>
    /// Base class for objects that release managed resources once, on the first Dispose call.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            this.DisposeManagedResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the managed resources; derived classes call the base after their own work.
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
        }
    }
}
