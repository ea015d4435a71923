/*
 * Runs a SmapUpdateJob: after a runtime sync it loads the smap info for the job's token and
 * downloads a smap package for it. When the package matches the token already known, the update is
 * skipped; otherwise the assets are downloaded and the package is handed to the lifecycle manager.
 * The lifecycle manager is told when the update download begins, and afterwards that it was either
 * cancelled or ended, so those calls must keep this order. Client-outdated and licence failures
 * are recorded on the token as smap errors before the exception is rethrown, and other failures
 * propagate unchanged.
 */
using Acr.UserDialogs;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Model.SmapErrors;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    /// <summary>
    /// Registered as the IJobRunner for SmapUpdateJob, with a new instance created for each
    /// resolution.
    /// </summary>
    [Service(typeof(IJobRunner), typeof(SmapUpdateJob), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SmapUpdateJobRunner : AbstractJobRunner<SmapUpdateJob>
    {
        public SmapUpdateJobRunner(
            Job job,
            IUserDialogs userDialogs,
            IRuntimeSyncService runtimeSyncService,
            Scheduler.Queue queue,
            ISmapLifecycleManager smapLifecycleManager,
            ISmapInfoService smapInfoService,
            ILogService logService,
            ISmapPackageLoader smapPackageLoader)
            : base(job, userDialogs, runtimeSyncService, queue, smapInfoService, smapLifecycleManager, smapPackageLoader, logService)
        {
        }

        /// <summary>
        /// Returns Succeeded both when nothing changed and when the update was downloaded; every
        /// failure surfaces as an exception, never as Retry or Canceled.
        /// </summary>
        protected override async Task<JobResultEnum> DoAsync()
        {
            try
            {
                await EnsureRuntimeSyncAsync().ConfigureAwait(false);
                var smapInfo = await smapInfoService.GetAsync(job.TokenId).ConfigureAwait(false);
                if (smapInfo == null)
                {
                    throw new SmapUpdateException("smap konnte nicht aktualisiert werden.");
                }
                // Clears any earlier client-outdated error on the loaded info before this attempt;
                // if the download throws ClientOutDatedException again, the catch below sets that
                // error anew.
                smapInfo.UnSetSmapError<ClientOutDatedSmapError>();
                
                await smapLifecycleManager.BeginUpdateDownloadAsync(job.TokenId).ConfigureAwait(false);
                
                var smapPackage = await smapPackageLoader.DownloadSmapPackageAsync(job).ConfigureAwait(false);
                if (smapPackage == null || smapPackage.Token == null)
                {
                    throw new SmapUpdateException("smap konnte nicht aktualisiert werden.");
                }
                
                // Compares against the update token when one exists, else the active token. For
                // example, if both are at version 5 with the same LastUpdate and UserId, there is
                // nothing new, so the download begun above is cancelled and the job still
                // succeeds.
                var activeTokenDescriptor = smapInfo.UpdateToken ?? smapInfo.ActiveToken;
                if (activeTokenDescriptor != null
                    && activeTokenDescriptor.Version == smapPackage.Token.Version
                    && activeTokenDescriptor.LastUpdate == smapPackage.Token.LastUpdate
                    && activeTokenDescriptor.UserId == smapPackage.Token.UserId)
                {
                    await smapLifecycleManager.CancelUpdateDownloadAsync(job.TokenId).ConfigureAwait(false);
                    return JobResultEnum.Succeeded;
                    
                }                
                
                // Assets are fetched only for a changed package; a false result from the loader
                // becomes a SmapUpdateException.
                var succeeded = await smapPackageLoader.DownloadAssetsAsync(smapPackage).ConfigureAwait(false);
                if (!succeeded)
                {
                    throw new SmapUpdateException("smap konnte nicht aktualisiert werden.");
                }
                
                // Closes the update download begun above, passing the newly downloaded package.
                await smapLifecycleManager.EndUpdateDownloadAsync(smapPackage).ConfigureAwait(false);
                
                return JobResultEnum.Succeeded;
            }
            catch (BaseJalrefenException ex) when (ex is ClientOutDatedException)
            {
                // Records the error on the token, then rethrows so the job still fails.
                await smapLifecycleManager.SetErrorAsync(job.TokenId, new ClientOutDatedSmapError()).ConfigureAwait(false);
                throw;
            }
            catch (BaseJalrefenException ex) when (ex is InvalidLicenseExceptionBase)
            {
                await smapLifecycleManager.SetErrorAsync(job.TokenId, new LicenceSmapError()).ConfigureAwait(false);
                throw;
            }
        }
    }
}
