/*
 * Drains the persistent job queue. RunJobsAsync runs the drain loop under
 * lockService.DoLatestWithLockAsync and exposes progress through IsRunning. The loop repeatedly
 * reads Created jobs and runs each one through the runner registered for its type. It then removes
 * finished or cancelled jobs, leaves failed ones, and stops after any pass that produced a Retry.
 * IsActive tracks whether jobs are being processed and reports each change through a messenger
 * message and the status bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.Queue.JobRunner;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using Job = GardeLor.App.Core.Model.Jobs.Job;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Services.Queue.Scheduler
{
    /// <summary>
    /// Registered as a singleton, so the running flags and active state are shared by every caller.
    /// </summary>
    [Service(typeof(IQueueRunner), ServiceBehaviour.Singleton)]
    public class QueueRunner : IQueueRunner
    {
        private readonly Queue queue;
        private readonly ExtendedLock lockService;
        private readonly IIndex<Type, Func<Job, IJobRunner>> jobRunnerFactory;
        private Task runningTask;
        private bool isActive;

        private readonly IMvxMessenger messenger;
        private readonly IStatusBarService statusBarService;

        public QueueRunner(
          ExtendedLock lockService,
          IIndex<Type, Func<Job, IJobRunner>> jobRunnerFactory,
          Scheduler.Queue queue,
          IMvxMessenger messenger,
          IStatusBarService statusBarService)
        {
            this.lockService = lockService ?? throw new ArgumentNullException(nameof (lockService));
            this.jobRunnerFactory = jobRunnerFactory ?? throw new ArgumentNullException(nameof (jobRunnerFactory));
            this.queue = queue ?? throw new ArgumentNullException(nameof (queue));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof (messenger));
            this.statusBarService = statusBarService ?? throw new ArgumentNullException(nameof(statusBarService));
        }

        private volatile bool isRunning;

        /// <summary>
        /// True only between the assignment of runningTask and the finally block of the same run.
        /// </summary>
        public bool IsRunning => isRunning && runningTask != null;

        public Task RunJobsAsync()
        {
            return lockService.DoLatestWithLockAsync(async () =>
                                                     {
                                                         try
                                                         {
                                                             isRunning = true;

                                                             // The task is stored before it is awaited, so
                                                             // IsRunning already reports true while the loop
                                                             // works.
                                                             runningTask = InternalRunJobsAsync();
                                                             await runningTask.ConfigureAwait(false);
                                                         }
                                                         finally
                                                         {
                                                             // Runs on success and on failure, so a throwing
                                                             // runner or runner lookup still clears the running
                                                             // state.
                                                             isRunning = false;
                                                             runningTask = null;
                                                         }
                                                     });
        }

        private async Task<int> CountWaitingJobsAsync()
        {
            List<Job> jobs = await queue.GetJobsOfStateAsync(Model.Job.JobStateEnum.Created)
                                        .ConfigureAwait(false);

            return jobs.Count;
        }

        private async Task InternalRunJobsAsync()
        {
            // Cleared only when a job ends in Retry; an empty Created list is the other way out of
            // the loop.
            bool isOnline = true;

            while (isOnline)
            {
                List<Job> waitingJobs = await queue.GetJobsOfStateAsync(Model.Job.JobStateEnum.Created)
                                                   .ConfigureAwait(false);

                // With no Created jobs left, the loop ends and IsActive is switched off.
                if (!waitingJobs.Any()) break;

                IsActive = true;

                foreach (Job job in waitingJobs)
                {
                    // The state is set to Executing before the runner starts, so a job already
                    // marked Executing is skipped here and only its resulting state is handled
                    // below.
                    if (job.State != Model.Job.JobStateEnum.Executing)
                    {
                        job.State = Model.Job.JobStateEnum.Executing;
                        await GetJobRunner(job).ExecuteJobAsync().ConfigureAwait(false);
                    }

                    switch (job.State)
                    {
                        case Model.Job.JobStateEnum.Finished:
                        case Model.Job.JobStateEnum.Removed:
                            // Only Finished and cancelled (Removed) jobs leave the queue; Failed jobs stay
                            // there and are never picked again, since only Created jobs are read.
                            await queue.RemoveJobAsync(job).ConfigureAwait(false);
                            break;

                        // A Retry does not stop the current pass, and the remaining jobs still
                        // run. If job A ends in Retry and job B in Finished, B still runs and is
                        // removed, and then the while loop ends.
                        case Model.Job.JobStateEnum.Retry:
                            isOnline = false;
                            break;
                    }
                }

                // Retry jobs go back to Created only while the loop continues, so a retry
                // requested in this pass is not re-run until the next RunJobsAsync.
                if (isOnline)
                    await ResetRetryJobStatesAsync().ConfigureAwait(false);
            }
            IsActive = false;
        }

        public bool IsActive
        {
            get => isActive;

            private set
            {
                // Assigning the value it already has publishes nothing, so the message and the
                // status bar change only on transitions.
                if (isActive == value) return;

                isActive = value;

                messenger.Publish(new QueueManagerStatusMessage(this));

                if (isActive)
                    statusBarService.StartProgressAsync();
                else
                    statusBarService.StopProgressAsync();
            }
        }

        private IJobRunner GetJobRunner(Job job)
        {
            // The lookup uses the job's exact runtime type. A type without a registered runner
            // throws ArgumentException, which leaves the loop and ends the run.
            if (!jobRunnerFactory.TryGetValue(job.GetType(), out Func<Job, IJobRunner> jobRunnerCreator))
                throw new ArgumentException("Invalid JobType", nameof (job));

            return jobRunnerCreator(job);
        }

        /// <summary>
        /// Moves every Retry job back to Created, so the next read of Created jobs picks them up,
        /// in this loop or in a later RunJobsAsync.
        /// </summary>
        public async Task ResetRetryJobStatesAsync()
        {
            foreach (Job job in await queue.GetJobsOfStateAsync(Model.Job.JobStateEnum.Retry)
                                           .ConfigureAwait(false))
            {
                job.State = Model.Job.JobStateEnum.Created;
            }
        }
    }
}
