/*
 * Runs a queued job that installs the SMAP package for the job's token, and registers the token
 * first when the job is an install-and-register job. DoAsync syncs the runtime and returns early
 * if the token is already installed. Otherwise it optionally registers, then downloads the
 * package, begins the installation, downloads the assets, refreshes task recipients when the token
 * enables task creation, and finishes the installation. Licence and client-outdated exceptions are
 * stored as an error on the job's token through the lifecycle manager and then rethrown to the
 * caller.
 */
namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using GardeLor.App.Core.Model;
    using GardeLor.App.Core.Model.Jobs;
    using GardeLor.App.Core.Model.SmapErrors;
    using GardeLor.App.Core.Model.SmapToken;
    using GardeLor.App.Core.Platform.Contract;
    using GardeLor.App.Core.Repo.Transfer.Services;
    using GardeLor.App.Core.Services.Queue.Scheduler;
    using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
    using GardeLor.App.Core.Shared.Exception;
    using GardeLor.App.Core.Shared.IoC;
    using GardeLor.App.Core.Shared.Logging;

    /// <summary>
    /// The two attributes register this runner for both SmapInstallJob and
    /// SmapInstallAndRegisterJob, with a new instance per resolution, so this.job may be either
    /// type; DoAsync tells them apart with a pattern match.
    /// </summary>
    [Service(typeof(IJobRunner), typeof(SmapInstallJob), ServiceBehaviour.NewInstance)]
    [Service(typeof(IJobRunner), typeof(SmapInstallAndRegisterJob), ServiceBehaviour.NewInstance)]
    public class SmapInstallJobRunner : AbstractJobRunner<SmapInstallJob>
    {
        /// <summary>
        /// Only these two services are stored here; the others go to the base class and are used
        /// through its members.
        /// </summary>
        private readonly ITransferManager transferManager;
        private readonly ITaskRecipientsService taskRecipientsService;

        public SmapInstallJobRunner(
            Job job,
            IUserDialogs userDialogs,
            IRuntimeSyncService runtimeSyncService,
            Scheduler.Queue queue,
            ISmapPackageLoader smapPackageLoader,
            ITransferManager transferManager,
            ISmapInfoService smapInfoService,
            ISmapLifecycleManager smapLifecycleManager,
            ITaskRecipientsService taskRecipientsService,
            ILogService logService)
            :
                base(job, userDialogs, runtimeSyncService, queue, smapInfoService, smapLifecycleManager, smapPackageLoader, logService) {

            // These checks run after the base constructor has already received the same arguments;
            // transferManager and taskRecipientsService are not passed to the base at all, so they
            // are checked only here.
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

            if (smapPackageLoader == null)
            {
                throw new ArgumentNullException(nameof(smapPackageLoader));
            }

            if (transferManager == null)
            {
                throw new ArgumentNullException(nameof(transferManager));
            }

            if (smapInfoService == null)
            {
                throw new ArgumentNullException(nameof(smapInfoService));
            }

            if (smapLifecycleManager == null)
            {
                throw new ArgumentNullException(nameof(smapLifecycleManager));
            }

            if (taskRecipientsService == null)
            {
                throw new ArgumentNullException(nameof(taskRecipientsService));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            this.transferManager = transferManager;
            this.taskRecipientsService = taskRecipientsService;
        }

        #region private methods

        /// <summary>
        /// A token counts as installed when GetAlreadyInstalledAsync returns a non-null value for
        /// the job's TokenId; the value itself is not used.
        /// </summary>
        private async Task<Boolean> CheckSmapAlreadyInstalledAsync()
        {
            Boolean result = await this.smapInfoService
                .GetAlreadyInstalledAsync(this.job.TokenId)
                .ConfigureAwait(false) != null;

            return result;
        }

        #endregion

        protected override async Task<JobResultEnum> DoAsync()
        {
            // Runs before the installed check, so the sync happens even when the job then returns
            // early.
            await this.EnsureRuntimeSyncAsync().ConfigureAwait(false);

            // Überprüfen, ob SMAP schon installiert wurde. 
            // Es kann nämlich sein, dass die Installation, z.B. durch den Download der Treenodes oder Units, angestossen wurde.
            Boolean alreadyInstalled = await this.CheckSmapAlreadyInstalledAsync().ConfigureAwait(false);

            if (alreadyInstalled)
            {
                // Returns success without registering or downloading, even for an
                // install-and-register job.
                return JobResultEnum.Succeeded; ;
            }

            // Wenn es sich um einen Installations & Registrierungs Job handelt, muss der Code registriert werden
            if (this.job is SmapInstallAndRegisterJob smapInstallAndRegisterJob)
            {
                // Registration comes before the download; if it throws, DownloadAndInstallAsync is
                // never reached and the job fails with that exception.
                await this.RegisterWhenNecessaryAsync(smapInstallAndRegisterJob).ConfigureAwait(false);
            }

            // Download & Installieren
            return await this.DownloadAndInstallAsync().ConfigureAwait(false);
        }

        private async Task RegisterWhenNecessaryAsync(SmapInstallAndRegisterJob smapInstallAndRegisterJob)
        {
            try
            {
                // Only licence exceptions are handled here; any other exception from
                // RegisterTokenAsync passes up without an error being stored on the token.
                await this.transferManager.RegisterTokenAsync(smapInstallAndRegisterJob.TokenId!, smapInstallAndRegisterJob.SecurityId).ConfigureAwait(false);
            }
            catch (InvalidLicenseExceptionBase)
            {
                // job is the same object as smapInstallAndRegisterJob, so the error is stored
                // against the token that was being registered; the rethrow keeps the original
                // exception for the caller.
                await this.smapLifecycleManager.SetErrorAsync(this.job.TokenId!, new LicenceSmapError()).ConfigureAwait(false);

                throw;
            }
        }

        private async Task<JobResultEnum> DownloadAndInstallAsync()
        {
            try
            {
                var smapPackage = await this.smapPackageLoader.DownloadSmapPackageAsync(this.job).ConfigureAwait(false);

                // A missing package, or a package without a Token, fails with the same message
                // that a failed asset download uses.
                if (smapPackage == null || smapPackage.Token == null)
                {
                    throw new SmapInstallException("Leider konnte die Installation nicht abgeschlossen werden.");
                }

                // The installation is begun with the package's token, while the error handlers
                // below use job.TokenId.
                await this.smapLifecycleManager.BeginInstallationAsync(smapPackage.Token).ConfigureAwait(false);

                Boolean assetsDownloaded = await this.smapPackageLoader.DownloadAssetsAsync(smapPackage).ConfigureAwait(false);

                if (!assetsDownloaded)
                {
                    throw new SmapInstallException("Leider konnte die Installation nicht abgeschlossen werden.");
                }

                // Recipients are refreshed before FinishInstallationAsync, so an exception here
                // stops the installation from being finished.
                if (smapPackage.Token.HasSmapFeatureActivated(SmapFeatureEnum.TaskCreationActivated))
                {
                    await this.taskRecipientsService.UpdateAsync(smapPackage.Token.TokenId).ConfigureAwait(false);
                }

                // Reached only after every earlier step has succeeded.
                await this.smapLifecycleManager.FinishInstallationAsync(smapPackage).ConfigureAwait(false);

                return JobResultEnum.Succeeded;
            }
            catch (ClientOutDatedException)
            {
                await smapLifecycleManager.SetErrorAsync(this.job.TokenId!, new ClientOutDatedSmapError()).ConfigureAwait(false);

                throw;
            }
            catch (InvalidLicenseExceptionBase)
            {
                await smapLifecycleManager.SetErrorAsync(this.job.TokenId!, new LicenceSmapError()).ConfigureAwait(false);

                throw;
            }
        }
    }
}
