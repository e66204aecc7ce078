/*
 * Keeps one lazily created shared instance that owns a CacheService and raises JobCancelled and
 * JobCompleted when other code in the assembly reports a finished Job through the internal OnJob
 * methods.
 */
using System;

namespace Telranix.MediaExpert.Browser.Caching
{
    /// <summary>
    /// Owns the media cache and tells listeners when a top-level Job completes or is cancelled.
    /// </summary>
    public class JobService
    {
        private static JobService _current;

        public JobService()
        {
            CacheService = new CacheService();
        }

        public static JobService Current
        {
            // The first read of Current creates the instance, and later reads return that same
            // object.
            get { return _current ?? (_current = new JobService()); }
        }

        public CacheService CacheService { get; private set; }

        public event EventHandler<JobCancelledEventArgs> JobCancelled;

        public event EventHandler<JobCompletedEventArgs> JobCompleted;

        internal void OnJobCancelled(Job job)
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call cannot make the call hit null.
            var handler = JobCancelled;
            if (handler != null) handler(this, new JobCancelledEventArgs(job));
        }

        internal void OnJobCompleted(Job job)
        {
            var handler = JobCompleted;
            if (handler != null) handler(this, new JobCompletedEventArgs(job));
        }
    }
}
