using Acr.UserDialogs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    /// <summary>
    /// The constructor half: every runner passes the job it was created for (by the queue
    /// runner's factory, keyed by job type) and the services shared by all runners.
    /// </summary>
    public abstract partial class AbstractJobRunner<TJob>
    {
        protected AbstractJobRunner(
            Model.Jobs.Job job,
            IUserDialogs userDialogs,
            IRuntimeSyncService runtimeSyncService,
            Scheduler.Queue queue,
            ISmapInfoService smapInfoService,
            ISmapLifecycleManager smapLifecycleManager,
            ISmapPackageLoader smapPackageLoader,
            ILogService logService)
        {
            // The factory hands the job over as its base type; a runner only ever gets jobs of
            // the type it is registered for, so the cast holds.
            this.job = (TJob)job;
            this.userDialogs = userDialogs;
            this.runtimeSyncService = runtimeSyncService;
            this.queue = queue;
            this.smapInfoService = smapInfoService;
            this.smapLifecycleManager = smapLifecycleManager;
            this.smapPackageLoader = smapPackageLoader;
            this.logService = logService;
        }
    }
}
