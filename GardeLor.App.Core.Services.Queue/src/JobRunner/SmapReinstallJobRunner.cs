/*
 * Reinstalls the smap for the job's token, after making sure the runtime is synced. It reads the
 * stored info, opens an update download, then downloads the package. If the package's Version and
 * LastUpdate match the current descriptor, it cancels the download. Otherwise it downloads the
 * assets, ends the download and executes the update. The lifecycle calls must go in this order:
 * Begin, then either Cancel or End followed by Execute. Client-outdated and licence exceptions
 * record a smap error on the token before they are rethrown.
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
    /// <summary>
    /// The attribute names IJobRunner and SmapReinstallJob, the same job type the base class is
    /// closed over.
    /// </summary>
    [Service(typeof(IJobRunner), typeof(SmapReinstallJob))]
    public class SmapReinstallJobRunner : AbstractJobRunner<SmapReinstallJob>
    {
        /// <summary>
        /// Every dependency is also handed to the base constructor, in the base's own parameter
        /// order.
        /// </summary>
        public SmapReinstallJobRunner(Model.Jobs.Job job, IUserDialogs userDialogs, IRuntimeSyncService runtimeSyncService, Core.Services.Queue.Scheduler.Queue queue, ISmapLifecycleManager smapLifecycleManager, ISmapInfoService smapInfoService, ILogService logService, ISmapPackageLoader smapPackageLoader) : base(job, userDialogs, runtimeSyncService, queue, smapInfoService, smapLifecycleManager, smapPackageLoader, logService)
        {
            // Each argument is checked in turn, so the first null found ends construction with an
            // ArgumentNullException that names it.
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (runtimeSyncService == null)
            {
                throw new ArgumentNullException(nameof(runtimeSyncService));
            }

            if (queue == null)
            {
                throw new ArgumentNullException(nameof(queue));
            }

            if (smapLifecycleManager == null)
            {
                throw new ArgumentNullException(nameof(smapLifecycleManager));
            }

            if (smapInfoService == null)
            {
                throw new ArgumentNullException(nameof(smapInfoService));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (smapPackageLoader == null)
            {
                throw new ArgumentNullException(nameof(smapPackageLoader));
            }
        }

        /// <summary>
        /// Any BaseJalrefenException is rethrown after an optional error record, so the job result
        /// reflects the failure rather than a success.
        /// </summary>
        protected override async Task<JobResultEnum> DoAsync()
        {
            try
            {
                await EnsureRuntimeSyncAsync().ConfigureAwait(false);

                // The info is read before any lifecycle call, so an unknown token throws before a
                // download state is opened.
                var smapInfo = await smapInfoService.GetAsync(job.TokenId).ConfigureAwait(false);

                if (smapInfo == null)
                {
                    throw new Shared.Exception.SmapUpdateException("smap konnte nicht aktualisiert werden.");
                }

                // Opens the download state that the later steps close, either with
                // CancelUpdateDownloadAsync or with EndUpdateDownloadAsync.
                await smapLifecycleManager.BeginUpdateDownloadAsync(job.TokenId).ConfigureAwait(false);

                var package = await smapPackageLoader.DownloadSmapPackageAsync(job).ConfigureAwait(false);

                // A package without a Token cannot be compared or installed, so it is treated the
                // same as no package.
                if ((package == null) || (package.Token == null))
                {
                    throw new Shared.Exception.SmapUpdateException("smap konnte nicht aktualisiert werden.");
                }

                // A pending UpdateToken takes precedence over the ActiveToken. For example, with
                // UpdateToken null and ActiveToken at version 3, a downloaded version 3 with the
                // same LastUpdate is cancelled, while version 4 goes on to install.
                var activeTokenDescriptor = smapInfo.UpdateToken ?? smapInfo.ActiveToken;

                // Both Version and LastUpdate must match. The same version with a different
                // LastUpdate still installs.
                if (activeTokenDescriptor != null && activeTokenDescriptor.Version == package.Token.Version && activeTokenDescriptor.LastUpdate == package.Token.LastUpdate)
                {
                    // Nothing to install, so the opened download state is cancelled and the job
                    // still counts as succeeded. The download wrote the definition again, so the
                    // shared info no longer needs a reinstall (else every sync queues another).
                    activeTokenDescriptor.NeedsReinstall = false;
                    await smapLifecycleManager.CancelUpdateDownloadAsync(job.TokenId).ConfigureAwait(false);
                    return JobResultEnum.Succeeded;
                }

                if (await smapPackageLoader.DownloadAssetsAsync(package).ConfigureAwait(false) == false)
                {
                    throw new Shared.Exception.SmapUpdateException("smap konnte nicht aktualisiert werden.");
                }

                // Closes the download with the package itself. The update is then executed with
                // the package token's TokenId rather than job.TokenId.
                await smapLifecycleManager.EndUpdateDownloadAsync(package).ConfigureAwait(false);
                await smapLifecycleManager.ExecuteUpdateAsync(package.Token.TokenId).ConfigureAwait(false);

                return JobResultEnum.Succeeded;
            }
            catch (GardeLor.App.Core.Shared.Exception.BaseJalrefenException ex)
            {
                // Only BaseJalrefenException and its subtypes reach this switch; any other
                // exception passes through uncaught.
                switch (ex)
                {
                    case GardeLor.App.Core.Shared.Exception.ClientOutDatedException _:
                        await smapLifecycleManager.SetErrorAsync(job.TokenId, new Model.SmapErrors.ClientOutDatedSmapError()).ConfigureAwait(false);
                        // A bare throw keeps the original exception and stack trace after the
                        // error record is written.
                        throw;
                    case GardeLor.App.Core.Shared.Exception.InvalidLicenseExceptionBase _:
                        await smapLifecycleManager.SetErrorAsync(job.TokenId, new Model.SmapErrors.LicenceSmapError()).ConfigureAwait(false);
                        throw;
                    default:
                        // Other BaseJalrefenException types, including any not matched above, are
                        // rethrown without recording a smap error.
                        throw;
                }
            }
        }
    }
}
