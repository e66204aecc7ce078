/*
 * Models a unit of background work that is either a single job running its Work delegate or a
 * group that runs child jobs in order. State changes drive the rest. Setting State to Cancelled
 * cancels the token, cascades to the children and removes the element's cache item, and a root job
 * also tells JobService. Setting Completed sets a single job's progress to 1, and a root job also
 * tells JobService. A group listens to each child it starts, completes itself once every child is
 * Completed, and re-raises Progress as a weighted average.
 */
namespace Telranix.MediaExpert.Browser.Caching
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Telranix.MediaExpert.Browser.Commands;

    public class Job : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts Pending with weight 1. CancelCommand can run only while Pending or Running, and
        /// it works by setting State, which the job's own PropertyChanged handler turns into the
        /// cancel steps.
        /// </summary>
        public Job(JobService jobService, ElementInstance elementInstance, Action<Job> work, bool async = false)
        {
            JobId = Guid.NewGuid();
            _cancellationTokenSource = new CancellationTokenSource();

            this.JobService = jobService;
            ElementInstance = elementInstance;
            Work = work;
            RelativeWeight = 1;
            Async = async;
            State = JobState.Pending;

            // Define cancel command
            this.CancelCommand = new RelayCommand(p => this.State = JobState.Cancelled, p => this.State == JobState.Pending || this.State == JobState.Running);

            // Register event handling
            PropertyChanged += HandlePropertyChanged;
        }

        /// <summary>
        /// Group constructor with no Work delegate. The children get this job as Parent, so the
        /// JobService calls are left to the root. The children are copied into an
        /// ObservableCollection, so later changes to the passed sequence are not seen.
        /// </summary>
        public Job(JobService jobService, ElementInstance elementInstance, IEnumerable<Job> jobs, bool async = true)
            : this(jobService, elementInstance, (Action<Job>)null, async)
        {
            SetParent(jobs);
            ChildJobs = new System.Collections.ObjectModel.ObservableCollection<Job>(jobs);
        }

        /// <summary>
        /// A non-async child's completion is what resumes ProcessGroup, because the loop there
        /// stops after starting such a child; an async child's completion only counts toward the
        /// all-completed check. Progress changes are re-raised so bindings on the group refresh its
        /// computed value.
        /// </summary>
        private void HandleChildJobsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentJob = (Job)sender;

            if (e.PropertyName == "State" && currentJob.State == JobState.Completed)
            {
                if (ChildJobs.All(j => j.State == JobState.Completed))
                {
                    State = JobState.Completed;
                }

                if (!currentJob.Async)
                {
                    ProcessGroup();
                }
            }

            if (e.PropertyName == "Progress")
            {
                OnPropertyChanged("Progress");
            }
        }

        private void HandleJobCancelled()
        {
            if (ChildJobs != null)
            {
                foreach (var job in ChildJobs)
                {
                    job.State = JobState.Cancelled;
                }
            }

            if (Parent == null)
            {
                this.JobService.OnJobCancelled(this);            
            }
        }

        /// <summary>
        /// A group's Progress is computed from its children, so only a single job is set to 1 here.
        /// </summary>
        private void HandleJobCompleted()
        {
            if (ChildJobs == null)
            {
                Progress = 1;
            }

            if (Parent == null)
            {
                this.JobService.OnJobCompleted(this);  
            }
        }

        /// <summary>
        /// The State setter raises PropertyChanged on every assignment, even an unchanged value, so
        /// assigning Cancelled or Completed again repeats these steps.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                switch (State)
                {
                    case JobState.Cancelled:
                        _cancellationTokenSource.Cancel();
                        HandleJobCancelled();
                        // Runs for every job in a cancelled tree, since children are cancelled
                        // through this same path, so each job's element loses its cache entry.
                        this.JobService.CacheService.Remove(this.ElementInstance);
                        break;
                    case JobState.Completed:
                        HandleJobCompleted();
                        break;
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Process()
        {
            State = JobState.Running;

            if (ChildJobs == null)
            {
                ProcessSingle();
            }
            else
            {
                ProcessGroup();
            }
        }

        /// <summary>
        /// Starts the first Pending child and keeps going while the child just started is Async, so
        /// a run of async children starts back to back. The loop stops after a synchronous child,
        /// and HandleChildJobsPropertyChanged calls back here when that child completes. Example:
        /// for children [A async, B sync, C], A and B start now and C starts once B completes.
        /// </summary>
        private void ProcessGroup()
        {
            Job currentJob;

            do
            {
                if (State == JobState.Completed)
                    return;

                // Get current pending job
                currentJob = ChildJobs.FirstOrDefault(a => a.State == JobState.Pending);

                // Perhaps all jobs are completed ? or there is no job pending ?
                if (currentJob == null)
                {
                    return;
                }

                // Register to current job events
                currentJob.PropertyChanged += HandleChildJobsPropertyChanged;
                // Process the job
                currentJob.Process();
            } while (currentJob.Async);
        }

        /// <summary>
        /// Nothing here marks the job Completed, so Work, or code it starts, has to set State for a
        /// parent group to move on.
        /// </summary>
        private void ProcessSingle()
        {
            Work(this);
        }

        private void SetParent(IEnumerable<Job> jobs)
        {
            foreach (var job in jobs)
            {
                job.Parent = this;
            }
        }

        #region Proprietes

        readonly CancellationTokenSource _cancellationTokenSource;
        IEnumerable<Job> _childJobs;
        bool _isNetworkDependent;
        double _progress;
        JobState _state;

        public bool Async { get; set; }

        public ICommand CancelCommand { get; set; }

        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenSource.Token; }
        }

        public IEnumerable<Job> ChildJobs
        {
            get { return _childJobs; }
            set 
            { 
                _childJobs = value;
                this.OnPropertyChanged("ChildJobs");
            }
        }

        public ElementInstance ElementInstance { get; set; }

        /// <summary>
        /// A group is network dependent when any child is; a value assigned to a group is stored as
        /// false and the getter ignores it.
        /// </summary>
        public bool IsNetworkDependent
        {
            get
            {
                // Compute if one of its jobs is network dependent
                return ChildJobs == null ? _isNetworkDependent : ChildJobs.Any(a => a.IsNetworkDependent);
            }

            set
            {
                _isNetworkDependent = ChildJobs == null ? value : false;
            }
        }

        public Guid JobId { get; set; }
        public JobService JobService { get; private set; }
        private Job Parent { get; set; }

        /// <summary>
        /// Group example: weights 1 and 3 with progress 1.0 and 0.5 give 1*1/4 + 0.5*3/4 = 0.625.
        /// An empty group sums to 0.
        /// </summary>
        public double Progress
        {
            get
            {
                // Compute progress for parent job
                if (ChildJobs != null)
                {
                    var sumRelativeWeight = ChildJobs.Sum(a => a.RelativeWeight);
                    return ChildJobs.Sum(j => j.Progress * j.RelativeWeight / sumRelativeWeight);
                }
                // Return progress
                return _progress;
            }

            set 
            {
                // Progress can be updated only if job is single
                if (ChildJobs != null)
                    return;

                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public int RelativeWeight { get; set; }

        public JobState State 
        {
            get { return _state; }
            set 
            { 
                _state = value;
                OnPropertyChanged("State");
            }
        }

        Action<Job> Work { get; set; }

        #endregion

        #region event INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
