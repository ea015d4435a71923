/*
 * Uninstalls the smap named by the job's token, after making sure the runtime is synced. It asks
 * the package loader to uninstall, then deletes the token's lifecycle record and reports success.
 * A SmapConnectionException during the uninstall shows a no-internet alert and is rethrown. In
 * that case DeleteAsync is skipped and the record is kept.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    [Service(typeof(IJobRunner), typeof(SmapUninstallJob))]
    public class SmapUninstallJobRunner : AbstractJobRunner<SmapUninstallJob>
    {
        /// <summary>
        /// The parameter order differs from the reinstall runner, but the arguments reach the base
        /// constructor in the same order.
        /// </summary>
        public SmapUninstallJobRunner(Model.Jobs.Job job, IUserDialogs userDialogs, IRuntimeSyncService runtimeSyncService, Core.Services.Queue.Scheduler.Queue queue, ISmapInfoService smapInfoService, ISmapLifecycleManager smapLifecycleManager, ISmapPackageLoader smapPackageLoader, ILogService logService) : base(job, userDialogs, runtimeSyncService, queue, smapInfoService, smapLifecycleManager, smapPackageLoader, logService)
        {
            // Each argument is checked in turn, and the first null throws an ArgumentNullException
            // that names it.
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

            if (smapInfoService == null)
            {
                throw new ArgumentNullException(nameof(smapInfoService));
            }

            if (smapLifecycleManager == null)
            {
                throw new ArgumentNullException(nameof(smapLifecycleManager));
            }

            if (smapPackageLoader == null)
            {
                throw new ArgumentNullException(nameof(smapPackageLoader));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }
        }

        protected override async Task<JobResultEnum> DoAsync()
        {
            // This call sits outside the try, so its exceptions propagate without the alert.
            await EnsureRuntimeSyncAsync().ConfigureAwait(false);

            try
            {
                await smapPackageLoader.UninstallAsync(job.TokenId).ConfigureAwait(false);
            }
            catch (Shared.Exception.SmapConnectionException)
            {
                // Alert takes message, title and button text, in that order. It is not awaited, so
                // the rethrow follows immediately.
                this.userDialogs.Alert(AppResources.Dialog_Job_SmapUninstall_NoInternet_Message, AppResources
                                           .Dialog_Job_SmapUninstall_NoInternet_Title, AppResources
                                           .Dialog_Job_SmapUninstall_NoInternet_Button_ok);
                throw;
            }


            // Reached only when UninstallAsync returned without throwing.
            await smapLifecycleManager.DeleteAsync(job.TokenId).ConfigureAwait(false);
            return JobResultEnum.Succeeded;
        }
    }
}
