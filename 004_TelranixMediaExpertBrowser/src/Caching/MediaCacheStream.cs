/*
 * Wraps another stream and forwards every Stream member to it unchanged, adding only cancellation
 * and completion state through a CancellationToken from the Caching namespace. IsCancelled asks
 * the token on each read, and MarkAsCompleted sets the completed flag, flushes and then notifies
 * the token.
 */
using System.IO;

namespace Telranix.MediaExpert.Browser.Caching
{
    /// <summary>
    /// A cache file stream that knows whether its job was cancelled and whether all of its data
    /// was written.
    /// </summary>
    public sealed class MediaCacheStream : Stream
    {
        private readonly Stream _inner;
        private readonly CancellationToken _cancellationToken;

        public MediaCacheStream(Stream inner, CancellationToken cancellationToken)
        {
            _inner = inner;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Nothing is cached here, so the value turns true as soon as the token reports a
        /// cancellation request.
        /// </summary>
        public bool IsCancelled { get { return _cancellationToken.IsCancellationRequested; } }

        public bool IsCompleted { get; private set; }

        public void MarkAsCompleted()
        {
            // The flag is set before the flush, and the flush runs before the token is notified,
            // so buffered bytes reach the inner stream before completion is announced.
            IsCompleted = true;
            _inner.Flush();
            _cancellationToken.NotifyCompleted();
        }

        public override bool CanRead { get { return _inner.CanRead; } }
        public override bool CanSeek { get { return _inner.CanSeek; } }
        public override bool CanWrite { get { return _inner.CanWrite; } }
        public override long Length { get { return _inner.Length; } }
        public override long Position { get { return _inner.Position; } set { _inner.Position = value; } }
        public override void Flush() { _inner.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return _inner.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return _inner.Seek(offset, origin); }
        public override void SetLength(long value) { _inner.SetLength(value); }
        public override void Write(byte[] buffer, int offset, int count) { _inner.Write(buffer, offset, count); }

        protected override void Dispose(bool disposing)
        {
            // The inner stream is disposed only on an explicit Dispose, not on the finalizer path.
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
