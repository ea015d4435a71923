/*
 * Base for background jobs. Each job gets a new JobId and the Created state when constructed,
 * exposes a Priority supplied by its subclass, and raises JobStateChanged whenever State is set to
 * a different value.
 */
namespace GardeLor.App.Core.Model.Jobs
{
    using System;
    using System.Diagnostics;
    using App.Core.Model.Job;

    [DebuggerDisplay("Job {typeof(this)} -> {State}")]
    public abstract class Job
    {
        JobStateEnum state;

        protected Job()
        {
            JobId = Guid.NewGuid();
            State = JobStateEnum.Created;
        }

        public JobStateEnum State
        {
            get => state;
            set
            {
                // Setting the same state again does nothing, so handlers see each change once.
                if(state == value)
                {
                    return;
                }

                state = value;

                // Handlers run synchronously after the field is updated, so State already reads
                // the new value inside them.
                OnJobStateChanged();
            }
        }

        public Guid JobId
        {
            get;
            set;
        }

        public int Priority
        {
            // Recomputed on each read; the subclasses here use values from 1 for cleanup to 100
            // for installs.
            get { return GetPriority(); }
        }

        public event JobStateChangedEventHandler JobStateChanged;

        private void OnJobStateChanged()
        {
            var args = new JobStateChangedEventHandlerArgs
            {
                JobId = JobId,
                JobState = State
            };
            
            JobStateChanged?.Invoke(this, args);
        }

        public delegate void JobStateChangedEventHandler(object sender, JobStateChangedEventHandlerArgs args);

        public class JobStateChangedEventHandlerArgs
        {
            public Guid JobId;

            public JobStateEnum JobState { get; set; }
        }

        protected abstract int GetPriority();
    }
}
