/*
 * Event argument types that carry the Job a JobService notification is about, with one subclass
 * for cancellation and one for completion.
 */
namespace Telranix.MediaExpert.Browser.Caching
{
    using System;

    public abstract class JobEventArgs : EventArgs
    {
        protected JobEventArgs(Job job)
        {
            Job = job;
        }

        public Job Job { get; set; }
    }

    public class JobCancelledEventArgs : JobEventArgs
    {
        public JobCancelledEventArgs(Job job)
            : base(job)
        {
        }
    }

    public class JobCompletedEventArgs : JobEventArgs
    {
        public JobCompletedEventArgs(Job job)
            : base(job)
        {
        }
    }
}
