/*
 * Queues installation jobs for a token and turns each job's state changes into error state on the
 * lifecycle manager. The InstallAsync overloads either enqueue a job directly or first begin
 * installation through the lifecycle manager and then call the two-argument overload. Every queued
 * job is subscribed to InstallJobStateChanged, which passes the async handler to Async.Run. In
 * that handler, Executing clears errors, Failed and Retry record an error only when none is
 * present, and Finished unsubscribes. RetryInstallationAsync only resets errors and enqueues
 * nothing.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Model.Parameter;
using GardeLor.App.Core.Model.SmapErrors;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.Queue.SmapLifeCycle
{
    [Service(typeof(ISmapInstallService), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
    public class SmapInstallService : ISmapInstallService
    {
        private readonly ISmapInfoService smapInfoService;
        private readonly ISmapLifecycleManager smapLifecycleManager;
        private readonly Scheduler.Queue queue;


        public SmapInstallService(ISmapInfoService smapInfoService, ISmapLifecycleManager smapLifecycleManager, Scheduler.Queue queue)
        {
            this.smapInfoService = smapInfoService ?? throw new ArgumentNullException(nameof(smapInfoService));
            this.smapLifecycleManager = smapLifecycleManager ?? throw new ArgumentNullException(nameof(smapLifecycleManager));
            this.queue = queue ?? throw new ArgumentNullException(nameof(queue));
        }

        public Task InstallAsync(Guid tokenId)
        {
            var job = new SmapInstallJob(tokenId);
            // The handler is attached before AddJobAsync, so it is already in place when the queue
            // starts changing the job's state.
            job.JobStateChanged += this.InstallJobStateChanged;

            return this.queue.AddJobAsync(job);
        }

        private void InstallJobStateChanged(object sender, Job.JobStateChangedEventHandlerArgs args)
        {
            // Event handlers return void, so the async work is handed to Async.Run here instead of
            // being awaited.
            Async.Run(this.InstallJobStateChangedAsync(sender, args));
        }

        public Task InstallAsync(Guid tokenId, string securityId)
        {
            // Only null is rejected. The TokenDescriptor overload defaults to an empty string, so
            // an empty security id still produces a SmapInstallAndRegisterJob.
            if (securityId == null)
                throw new ArgumentNullException(nameof(securityId));

            var job = new SmapInstallAndRegisterJob(tokenId, securityId);
            job.JobStateChanged += this.InstallJobStateChanged;

            return this.queue.AddJobAsync(job);
        }

        public async Task InstallAsync(TokenDescriptor token, string securityId = "")
        {
            if (token == null)
                throw new ArgumentNullException(nameof(token));

            if (securityId == null)
                throw new ArgumentNullException(nameof(securityId));

            // Installation is begun before the job is queued. If BeginInstallationAsync throws, no
            // job is enqueued.
            await this.smapLifecycleManager.BeginInstallationAsync(token, securityId).ConfigureAwait(false);
            await this.InstallAsync(token.TokenId, securityId).ConfigureAwait(false);
        }

        public async Task InstallAsync(StorePageResult installStorePageResult)
        {
            if (installStorePageResult == null)
                throw new ArgumentNullException(nameof(installStorePageResult));

            // The security id is read through EnsureNotNull before any lifecycle call, so the call
            // to BeginInstallationAsync comes after this check.
            var securityId = EnsureNotNull.ForArgumentMember(() => installStorePageResult.SecurityId);

            await this.smapLifecycleManager.BeginInstallationAsync(installStorePageResult).ConfigureAwait(false);
            await this.InstallAsync(installStorePageResult.TokenId, securityId).ConfigureAwait(false);
        }

        public Task RetryInstallationAsync(Guid tokenId)
        {
            // Only the token's errors are cleared here; this method does not queue a new job.
            return this.smapLifecycleManager.ResetErrorsAsync(tokenId);
        }

        private async Task InstallJobStateChangedAsync(object sender, Job.JobStateChangedEventHandlerArgs args)
        {
            // Senders that are not SmapChangeJobBase are ignored, because the handler needs the
            // job's TokenId.
            if (!(sender is SmapChangeJobBase smapChangeJob))
                return;

            switch (args.JobState)
            {
                case Core.Model.Job.JobStateEnum.Executing:
                    await this.smapLifecycleManager.ResetErrorsAsync(smapChangeJob.TokenId).ConfigureAwait(false);
                    break;

                case Core.Model.Job.JobStateEnum.Failed:
                    var smapInfo1 = await this.smapInfoService.GetAsync(smapChangeJob.TokenId).ConfigureAwait(false);
                    // An error that is already recorded is kept. For example, a token with
                    // HasError true keeps its existing error instead of getting UnknownSmapError.
                    if (smapInfo1 != null && smapInfo1.HasError) 
                        return;

                    await this.smapLifecycleManager.SetErrorAsync(smapChangeJob.TokenId, new UnknownSmapError()).ConfigureAwait(false);
                    break;

                case Core.Model.Job.JobStateEnum.Retry:
                    // A Retry state records NoConnectionSmapError, but only when the token has no
                    // error yet.
                    var smapInfo2 = await this.smapInfoService.GetAsync(smapChangeJob.TokenId).ConfigureAwait(false);
                    if (smapInfo2 != null && smapInfo2.HasError) 
                        return;

                    await this.smapLifecycleManager.SetErrorAsync(smapChangeJob.TokenId, new NoConnectionSmapError()).ConfigureAwait(false);
                    break;

                case Core.Model.Job.JobStateEnum.Finished:
                    // Unsubscribing once finished releases the job from this long-lived service;
                    // the handler is not removed on Failed or Retry, so those states can still be
                    // followed by later events.
                    smapChangeJob.JobStateChanged -= this.InstallJobStateChanged;
                    break;
                
                case Core.Model.Job.JobStateEnum.Created:
                case Core.Model.Job.JobStateEnum.Removed:
                    break;
                
                default:
                    // Any JobStateEnum value not listed above throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
