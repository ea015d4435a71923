/*
 * Runs one queued job and turns its outcome into a job state. Subclasses supply the work in
 * DoAsync, and ExecuteJobAsync marks the job Executing, awaits DoAsync and maps Succeeded, Retry
 * and Canceled to Finished, Retry and Removed. Failures are caught rather than rethrown. App
 * exceptions derived from BaseJalrefenException are logged and shown to the user selectively, any
 * other exception is only logged, and both end in Failed. QueueRunner reads the state afterwards
 * to remove, keep or retry the job.
 */
using Acr.UserDialogs;
using MvvmCross;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    public abstract partial class AbstractJobRunner<TJob> : IJobRunner where TJob : Job
    {
        protected readonly TJob job;
        
        protected IUserDialogs userDialogs;
        protected IRuntimeSyncService runtimeSyncService;
        protected readonly Scheduler.Queue queue;
        private readonly ILogService logService;

        protected internal readonly ISmapPackageLoader smapPackageLoader;
        protected readonly ISmapInfoService smapInfoService;
        protected readonly ISmapLifecycleManager smapLifecycleManager;

        /// <summary>
        /// Returns the outcome that ExecuteJobAsync maps onto the job state; exceptions thrown here
        /// become the Failed state.
        /// </summary>
        protected abstract Task<JobResultEnum> DoAsync();

        /// <summary>
        /// Helper for subclasses that need the runtime synchronised first. A failure surfaces as an
        /// exception from DoAsync and so ends in Failed.
        /// </summary>
        protected Task EnsureRuntimeSyncAsync()
        {
            return runtimeSyncService.SynchronizeAsync();
        }

        /// <summary>
        /// Never throws for failures inside DoAsync: every exception ends with the job in Failed,
        /// which the queue runner leaves in the queue.
        /// </summary>
        public virtual async Task ExecuteJobAsync()
        {
            job.State = JobStateEnum.Executing;

            try
            {
                DebugLog("INFO", "Job starting");

                // A result outside the three mapped values throws ArgumentOutOfRangeException
                // inside this try. That type is not a BaseJalrefenException, so the general catch
                // logs it and sets Failed.
                JobResultEnum result = await DoAsync().ConfigureAwait(false);
                job.State = result switch
                {
                    JobResultEnum.Succeeded => JobStateEnum.Finished,
                    JobResultEnum.Retry => JobStateEnum.Retry,
                    JobResultEnum.Canceled => JobStateEnum.Removed,
                    _ => throw new ArgumentOutOfRangeException()
                };

                DebugLog("INFO", "Job finished");
            }
            catch (BaseJalrefenException ex)
            {
                // Connection, license, security-key, outdated-client, not-found, permission and
                // unknown-user errors are not sent to the error log. DataValidationException and
                // SmapDataRecordNotFoundException are still logged, even though no dialog is shown
                // for them below.
                if (ex is not SmapConnectionException &&
                    ex is not InvalidLicenseExceptionBase &&
                    ex is not InvalidCommunicationSecurityKeyException &&
                    ex is not ClientOutDatedException &&
                    ex is not ResourceNotFoundException &&
                    ex is not InsufficientPermissionsException &&
                    ex is not UserNotFoundException)
                {
                    ReportExceptionWithJob(ex);
                }

                if (ex is InvalidCommunicationSecurityKeyException)
                {
                    await userDialogs.AlertAsync(AppResources.Dialog_SecurityKeyInvalid_Text, AppResources.Dialog_SecurityKeyInvalid_Title, AppResources.Dialog_SecurityKeyInvalid_Button_Ok).ConfigureAwait(false);

                    // Only whether a static key exists is logged, never its value; a null or empty
                    // key is reported as "<empty>".
                    var staticSecurityKey = await Mvx.IoCProvider.Resolve<IRuntimeInitializer>().GetStaticSecurityKeyAsync().ConfigureAwait(false);
                    logService.Error("InvalidCommunicationSecurityKeyException", new Dictionary<string, string>() {
                        { "CurrentSecKey", string.IsNullOrEmpty(staticSecurityKey) ? "<empty>" : "<set>" },
                    });
                }

                // The generic dialog shows the raw exception message, so the types handled
                // elsewhere or kept silent are excluded. The security-key case has already had its
                // own dialog above.
                if (ex is not InvalidCommunicationSecurityKeyException and
                    not DataValidationException and
                    not SmapConnectionException and
                    not ClientOutDatedException and
                    not InvalidLicenseExceptionBase and
                    not SmapDataRecordNotFoundException and
                    not ResourceNotFoundException and
                    not InsufficientPermissionsException and
                    not UserNotFoundException)
                {
                    await userDialogs.AlertAsync(ex.Message, AppResources.Dialog_Job_GenericError_Title, AppResources.Dialog_Job_GenericError_Button_ok).ConfigureAwait(false);
                }

                DebugLog("ERROR", ex.ToString());

                job.State = JobStateEnum.Failed;
            }
            catch (Exception ex)
            {
                // Exceptions outside the app hierarchy are logged with job context but produce no
                // dialog.
                ReportExceptionWithJob(ex);
                
                job.State = JobStateEnum.Failed;
            }
        }

        private void DebugLog(string level, string message)
        {
        }

        /// <summary>
        /// Runs before Failed is assigned, so jobState records the state at the time of the error,
        /// normally Executing. tokenId is added only for jobs tied to a token.
        /// </summary>
        private void ReportExceptionWithJob(Exception ex)
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props.Add("jobType", job.GetType().Name);
            props.Add("jobState", job.State.ToString());
            if (job is ITokenRelevantJob tokenJob)
                props.Add("tokenId", tokenJob.TokenId.ToString());

            logService.Error(ex, props);
        }
    }
}
