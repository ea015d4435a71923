/*
 * Synchronises the runtime and then queues a CleanUpJob, so a package cleanup follows each sync
 * that completes.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    [Service(typeof(IJobRunner), typeof(RuntimeSyncJob), ServiceBehaviour.NewInstance)]
    public class RuntimeSyncJobRunner : AbstractJobRunner<RuntimeSyncJob>
    {
        /// <summary>
        /// All dependencies go to the base class; this runner keeps no fields of its own.
        /// </summary>
        public RuntimeSyncJobRunner(
          Job job,
          IUserDialogs userDialogs,
          IRuntimeSyncService runtimeSyncService,
          Scheduler.Queue queue,
          ISmapInfoService smapInfoService,
          ISmapLifecycleManager smapLifecycleManager,
          ISmapPackageLoader smapPackageLoader,
          ILogService logService) : base(job,
                               userDialogs,
                               runtimeSyncService,
                               queue,
                               smapInfoService,
                               smapLifecycleManager,
                               smapPackageLoader,
                               logService)
        {
            if (job == null) throw new ArgumentNullException(nameof(job));
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (runtimeSyncService == null) throw new ArgumentNullException(nameof(runtimeSyncService));
            if (queue == null) throw new ArgumentNullException(nameof(queue));
            if (smapInfoService == null) throw new ArgumentNullException(nameof(smapInfoService));
            if (smapLifecycleManager == null) throw new ArgumentNullException(nameof(smapLifecycleManager));
            if (smapPackageLoader == null) throw new ArgumentNullException(nameof(smapPackageLoader));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
        }

        protected async override Task<JobResultEnum> DoAsync()
        {
            // A failing sync throws out of DoAsync, so no cleanup is queued and the job ends in
            // Failed.
            await this.EnsureRuntimeSyncAsync().ConfigureAwait(false);
            // InternalRunJobsAsync reads Created jobs again on each pass. If the new job starts in
            // Created, it can run within the same queue run after the current batch.
            await this.queue.AddJobAsync(new CleanUpJob()).ConfigureAwait(false);
            // The sync job counts as Succeeded once the cleanup job is queued, not once the
            // cleanup has run.
            return JobResultEnum.Succeeded;
        }
    }
}
