/*
 * Runs an UploadDataRecordJob by uploading the job's data record through IDataRecordUploader and
 * mapping the outcome to a job result. Server and connection failures return Retry, and a
 * cancelled upload returns Canceled. Other exceptions of the base exception type are stored on the
 * record as a validation, send or submit error and then rethrown. Which error is stored depends on
 * the exception type and on whether the record header marks a single-user task.
 */
using Acr.UserDialogs;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.Error;
using GardeLor.App.Core.Model.Exceptions;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using System.IO;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    [Service(typeof(IJobRunner), typeof(UploadDataRecordJob), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class UploadDataRecordRunner : AbstractJobRunner<UploadDataRecordJob>
    {
        private readonly IDataRecordUploader dataRecordUploader;
        private readonly IDataRecordService dataRecordService;
        /// <summary>
        /// Supplies the OccuredDate stamped on errors recorded for a failed upload.
        /// </summary>
        private readonly IClock clock;

        public UploadDataRecordRunner(
            Job job,
            IUserDialogs userDialogs,
            IRuntimeSyncService runtimeSyncService,
            IRuntimeInitializer runtimeInitializer,
            Repo.Transfer.Services.ITransferManager transferManager,
            Scheduler.Queue queue,
            ISmapInfoService smapInfoService,
            IDataRecordService dataRecordService,
            IRecordAttachmentFileService recordAttachmentFileService,
            ISmapPackageLoader smapPackageLoader,
            ILogService logService,
            ISmapLifecycleManager smapLifecycleManager,
            IDataRecordUploader dataRecordUploader,
            IClock clock)
            : base(job, userDialogs, runtimeSyncService, queue, smapInfoService, smapLifecycleManager, smapPackageLoader, logService)
        {
            this.dataRecordUploader = dataRecordUploader;
            this.dataRecordService = dataRecordService;
            this.clock = clock;
        }

        /// <summary>
        /// The catch clauses are tried in order, so the filtered BaseJalrefenException clause must
        /// stay above the unfiltered one; otherwise server and connection errors would be stored on
        /// the record instead of retried.
        /// </summary>
        protected override async Task<JobResultEnum> DoAsync()
        {
            DataRecord dataRecord = null;

            try
            {
                dataRecord = await dataRecordUploader.UploadAsync(job.Token, job.DataRecordId).ConfigureAwait(false);
                return JobResultEnum.Succeeded;
            }
            catch (BaseJalrefenException ex) when (ex is SmapServerException || ex is SmapConnectionException)
            {
                // Server and connection errors are treated as temporary: no error is written to
                // the record and the job is asked to retry.
                return JobResultEnum.Retry;
            }
            catch (FileNotFoundException) when (dataRecord?.HasSendDate == false)
            {
                 return JobResultEnum.Retry;
            }
            catch (DataRecordUploadCanceledException)
            {
                // A cancelled upload neither marks the record nor fails the job.
                return JobResultEnum.Canceled;
            }
            catch (BaseJalrefenException ex)
            {
                // Any other refusal is kept on the record, so it is listed among the failed records
                // until it is sent again or reopened for editing; the job itself fails.
                await SetRecordErrorAsync(ex).ConfigureAwait(false);
                throw;
            }
        }

        /// <summary>
        /// Validation errors go to ValidationErrors; other errors become a send error, or a submit
        /// error for a record handed to a recipient, of the kind the failed-record dialogs tell apart.
        /// </summary>
        private async Task SetRecordErrorAsync(BaseJalrefenException ex)
        {
            // Validation failures store the error list carried by the exception and return before
            // the header lookup, so no send or submit error is set for them.
            if (ex is DataValidationException validation)
            {
                await dataRecordService.SetValidationErrorAsync(job.Token, job.DataRecordId, validation.ValidationErrors).ConfigureAwait(false);
                return;
            }

            // The header tells whether the record is a single-user task, which selects the
            // submit-error family over the send-error family.
            var header = await dataRecordService.GetHeaderAsync(job.Token, job.DataRecordId).ConfigureAwait(false);
            var now = clock.GetCurrentInstant();
            // Arms are matched top to bottom, with the specific exception types placed before each
            // group's discard arm. For example, a UserNotFoundException on a record that is not a
            // single-user task falls to (false, _) and becomes a plain DataRecordSendError.
            IDataRecordError error = (header.IsSingleUserTask, ex) switch
            {
                (false, SmapVersionIsDeletedException) => new DataRecordSmapVersionDeletedSendError { OccuredDate = now },
                (false, _) => new DataRecordSendError { OccuredDate = now },
                (true, SmapVersionIsDeletedException) => new DataRecordSmapVersionDeletedSubmitError { OccuredDate = now },
                (true, UserNotFoundException) => new DataRecordUserNotFoundSubmitError { OccuredDate = now },
                (true, InsufficientPermissionsException) => new DataRecordInsufficientPermissionsSubmitError { OccuredDate = now },
                (true, _) => new DataRecordSubmitError { OccuredDate = now },
            };
            // Persists the chosen error, stamped with the current instant, on the job's record.
            await dataRecordService.SetErrorAsync(job.Token, job.DataRecordId, error).ConfigureAwait(false);
        }
    }
}
