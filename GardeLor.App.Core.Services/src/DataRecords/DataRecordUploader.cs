/*
 * Uploads one locally stored data record to the server and, where the record is being sent or
 * forwarded, closes it there with a commit. UploadAsync runs a fixed sequence inside a critical
 * section keyed by the local record id: runtime sync, loading and checking the editable record,
 * creating or updating it on the server, sending the attachment files the server reports missing,
 * forwarding single-user tasks, and finally committing. Each server reply is written back through
 * the data record service, and later steps continue with the record that service returns. Failed
 * checks throw DataRecordUploadCanceledException. The open server task counter kept by the smap
 * info service is adjusted around submits and commits, and ActiveUpload with its events reports
 * progress to listeners.
 */
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Exceptions;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services.Queue;
using GardeLor.App.Core.Services.Queue.JobRunner;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.DataRecords
{
    /// <summary>
    /// Registered as a singleton, so the activeUpload field and both events are shared by every
    /// caller of this uploader.
    /// </summary>
    [Service(typeof(IDataRecordUploader), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class DataRecordUploader : IDataRecordUploader
    {
        /// <summary>
        /// Supplies this runtime's id, which must match the record's RuntimeInstanceId before an
        /// existing server record is updated.
        /// </summary>
        private readonly IRuntimeInitializer runtimeInitializer;
        private readonly ITransferManager transferManager;
        private readonly IRuntimeSyncService runtimeSyncService;
        private readonly IDataRecordService dataRecordService;
        private readonly IRecordAttachmentFileService recordAttachmentFileService;
        private readonly ISmapLifecycleManager smapLifecycleManager;
        private readonly ISmapInfoService smapInfoService;
        /// <summary>
        /// Source of the SendDate stamped on commit requests.
        /// </summary>
        private readonly IClock clock;
        /// <summary>
        /// Backing field of ActiveUpload; set only through the property so that every change raises
        /// ActiveUploadChanged.
        /// </summary>
        private DataRecordUpload? activeUpload;

        public DataRecordUploader(
            IRuntimeInitializer runtimeInitializer,
            ITransferManager transferManager,
            IRuntimeSyncService runtimeSyncService,
            IDataRecordService dataRecordService,
            IRecordAttachmentFileService recordAttachmentFileService,
            ISmapLifecycleManager smapLifecycleManager,
            ISmapInfoService smapInfoService,
            IClock clock)
        {
            // Every dependency is required; a missing one fails at construction instead of partway
            // through an upload.
            this.runtimeInitializer = runtimeInitializer ?? throw new ArgumentNullException(nameof(runtimeInitializer));
            this.transferManager = transferManager ?? throw new ArgumentNullException(nameof(transferManager));
            this.runtimeSyncService = runtimeSyncService ?? throw new ArgumentNullException(nameof(runtimeSyncService));
            this.dataRecordService = dataRecordService ?? throw new ArgumentNullException(nameof(dataRecordService));
            this.recordAttachmentFileService = recordAttachmentFileService ?? throw new ArgumentNullException(nameof(recordAttachmentFileService));
            this.smapLifecycleManager = smapLifecycleManager ?? throw new ArgumentNullException(nameof(smapLifecycleManager));
            this.smapInfoService = smapInfoService ?? throw new ArgumentNullException(nameof(smapInfoService));
            this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
        }

        /// <summary>
        /// Raised with the token id once a record is submitted, or once it is committed and is not
        /// a single-user task.
        /// </summary>
        public event EventHandler<Guid>? DataRecordCompleted;

        /// <summary>
        /// Raised on every assignment of ActiveUpload, including the reset to null when an upload
        /// ends.
        /// </summary>
        public event EventHandler<DataRecordUpload?>? ActiveUploadChanged;

        public DataRecordUpload? ActiveUpload
        {
            get
            {
                return activeUpload;
            }
            private set
            {
                activeUpload = value;
                ActiveUploadChanged?.Invoke(this, activeUpload);
            }
        }

        /// <summary>
        /// Returns null when no editable local record exists, the still-open record when nothing
        /// was sent or submitted, and otherwise the record as updated after the commit; any failure
        /// propagates to the caller.
        /// </summary>
        public async Task<DataRecord?> UploadAsync(TokenDescriptor token, Guid localRecordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }
            // The section is created from the local record id and released when the using block
            // ends, so every step below runs inside it.
            using (var cs = await CriticalSection.CreateAsync(localRecordId.ToString()).ConfigureAwait(false))
            {
                // Throws ArgumentException when the token carries no Version, before ActiveUpload
                // is set.
                var smapVersionDescriptor = SmapVersionDescriptor.Create(token);
                DataRecord? dataRecord = default;
                var (tokenId, smapVersion, versionToken) = smapVersionDescriptor;
                // The record being sent is shown as the active upload until it ends either way.
                ActiveUpload = new DataRecordUpload(tokenId, localRecordId);
                try
                {
                    // As the other server jobs do: the hello ping makes this runtime known first
                    // (it may be the first call of the session), at most every 12 hours.
                    await runtimeSyncService.SynchronizeAsync().ConfigureAwait(false);
                    // The record is read inside the critical section, so the checks below see its
                    // current local state.
                    dataRecord = await dataRecordService.GetEditableDataRecordAsync(versionToken, localRecordId, true).ConfigureAwait(false);
                    if (dataRecord == null)
                    {
                        // The finally block still resets ActiveUpload on this early return.
                        return null;
                    }
                    // Rejects the record locally before any record data is sent to the server.
                    EnsureDataRecordCanBeUploaded(dataRecord);
                    (dataRecord, var missing) = await UploadDataRecordAsync(dataRecord, localRecordId, smapVersionDescriptor).ConfigureAwait(false);
                    // Files are sent after the record exists on the server and before any submit
                    // or commit, using the missing-file list from the last server reply.
                    await UploadAttachedFilesAsync(localRecordId, smapVersionDescriptor, dataRecord, missing).ConfigureAwait(false);
                    DataRecord? submittedRecord = null;
                    // Only single-user tasks are handed to a recipient; other records go straight
                    // to the open-record check and the commit.
                    if (dataRecord.IsSingleUserTask)
                    {
                        submittedRecord = await SubmitAsync(dataRecord, token, localRecordId).ConfigureAwait(false);
                    }
                    // A record neither sent nor submitted (uploaded to change device or for a
                    // report, or a task forwarded to oneself) stays open: it is not committed.
                    if ((submittedRecord ?? dataRecord) is { SendDate: null, SubmissionRequest: null } openRecord)
                    {
                        return openRecord;
                    }
                    // Commit is the last step; the server must report a CompletedDate or the whole
                    // upload fails. It refers to the revision of the last server reply.
                    return await CommitAsync(localRecordId, dataRecord, smapVersionDescriptor,
                        new DataRecordCommitRequest((submittedRecord ?? dataRecord).LocalRevision) { SendDate = clock.GetCurrentInstant() }).ConfigureAwait(false);
                }
                finally
                {
                    // Runs on success, early return and exception alike, so listeners always see
                    // the upload end.
                    ActiveUpload = null;
                }
            }
        }

        /// <summary>
        /// The checks throw the same exception type with no message, so a caller cannot tell which
        /// condition stopped the upload.
        /// </summary>
        private static void EnsureDataRecordCanBeUploaded(DataRecord dataRecord)
        {
            if (dataRecord.IsDeleted)
            {
                throw new DataRecordUploadCanceledException();
            }

            if (dataRecord.HasSendError)
            {
                throw new DataRecordUploadCanceledException();
            }

            // A null ValidationErrors list yields null from the conditional access, which
            // GetValueOrDefault turns into false, so it counts as no errors.
            if ((dataRecord.ValidationErrors?.Any()).GetValueOrDefault())
            {
                throw new DataRecordUploadCanceledException();
            }

            if (dataRecord.CompletedDate != null)
            {
                throw new DataRecordUploadCanceledException();
            }
        }

        /// <summary>
        /// Commits the server record, stores the server state locally, raises DataRecordCompleted
        /// for records other than single-user tasks, and for such tasks lowers the stored open-task
        /// counter by one.
        /// </summary>
        private async Task<DataRecord?> CommitAsync(
            Guid localRecordId,
            DataRecordHeader dataRecord,
            SmapVersionDescriptor smapVersionDescriptor,
            DataRecordCommitRequest commitRequest)
        {
            var (tokenId, smapVersion, token) = smapVersionDescriptor;
            var serverRecordId = GetServerRecordId(dataRecord);
            int? openServerTasksCount = null;

            // The count is read before the commit so the decrement works from the value seen prior
            // to this upload, e.g. 5 open tasks becomes 4. A task handed on was already counted
            // (and reported complete) by SubmitAsync.
            if (dataRecord.IsTask && !dataRecord.IsSingleUserTask)
            {
                var smapInfo = await smapInfoService.GetAsync(token.TokenId).ConfigureAwait(false);
                openServerTasksCount = smapInfo?.OpenServerTasksCount;
            }

            var serverDataRecordState = await transferManager
                .CommitDataRecordAsync(tokenId, smapVersion, serverRecordId, commitRequest)
                .ConfigureAwait(false);

            // A null reply and a reply without CompletedDate both fail the upload; the local
            // record is then left without the commit result.
            if (serverDataRecordState is not { CompletedDate: not null })
            {
                throw new DataValidationException("Data Send Job could not be completed. Server missed something the client not have.", new System.Collections.Generic.List<DataValidationException.ValidationResult>());
            }

            var updatedRecord = await dataRecordService.UpdateAfterUploadAsync(token, localRecordId, serverDataRecordState).ConfigureAwait(false);

            // Single-user tasks already raised the event in SubmitAsync, so the event fires only
            // once per upload for them.
            if (!dataRecord.IsSingleUserTask) OnDataRecordCompleted(token.TokenId);

            if (!openServerTasksCount.HasValue)
            {
                return updatedRecord;
            }

            // Skipped when no count was read (not a task, a single-user task, or no smap info), so
            // the counter is never written from a missing value.
            await smapInfoService.SetOpenServerTasksCountAsync(tokenId, openServerTasksCount.Value - 1).ConfigureAwait(false);

            return updatedRecord;
        }

        /// <summary>
        /// Assigns the task to the recipient on the server, stores the reply, completes the
        /// submission locally, raises DataRecordCompleted and then hands the counter and
        /// self-assignment handling to CheckSelfAssignAndUpdateTaskCounterAsync.
        /// </summary>
        private async Task<DataRecord?> SubmitAsync(DataRecord dataRecord, TokenDescriptor token, Guid localRecordId)
        {
            var serverRecordId = GetServerRecordId(dataRecord);
            // A forwarded record must name a recipient email; without one nothing is sent to the
            // server.
            if (dataRecord.SubmissionRequest?.Recipient?.Email == null)
            {
                throw new InvalidOperationException("Bei einem weiterzugebenden Datensatz muss ein gültiger SubmissionRequest existieren.");
            }
            // The counter is read before the assignment, so later adjustments start from the value
            // seen prior to this submit.
            var smapInfo = await smapInfoService.GetAsync(token.TokenId).ConfigureAwait(false);

            var openServerTasksCount = smapInfo?.OpenServerTasksCount;

            // Uses the server revision of the record returned by the upload step, which is the
            // latest reply known locally.
            var serverDataRecordState = await transferManager
                .AssignTaskToUserAsync(token, serverRecordId, dataRecord.ServerRevision, dataRecord.SubmissionRequest.Recipient.Email)
                .ConfigureAwait(false);

            var updatedRecord = await dataRecordService
                .UpdateAfterUploadAsync(token, localRecordId, serverDataRecordState)
                .ConfigureAwait(false);

            if (updatedRecord.LastAssignmentHistoryItem == null)
            {
                throw new InvalidOperationException("LastAssignmentHistoryItem must be set!");
            }

            // Completing the submission needs the timestamp of the assignment just recorded, hence
            // the check above.
            updatedRecord = await dataRecordService
                .CompleteSubmissionAsync(token, localRecordId, updatedRecord.LastAssignmentHistoryItem.TimeStamp)
                .ConfigureAwait(false);

            OnDataRecordCompleted(token.TokenId);

            // Without a known counter the self-assignment handling below is skipped as well, so
            // the submission is then kept even when the recipient is the current user.
            if (!openServerTasksCount.HasValue)
            {
                return updatedRecord;
            }

            return await CheckSelfAssignAndUpdateTaskCounterAsync(dataRecord, token, localRecordId, updatedRecord, serverRecordId, openServerTasksCount.Value)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Detects a task forwarded to the current user, turns it back into a runtime-bound task
        /// and adjusts the counter; for example, with 5 open tasks, a draft sent to oneself gives 6
        /// and a task sent to someone else gives 4.
        /// </summary>
        private async Task<DataRecord?> CheckSelfAssignAndUpdateTaskCounterAsync(
            DataRecord dataRecord,
            TokenDescriptor token,
            Guid localRecordId,
            DataRecord? updatedRecord,
            Guid serverRecordId,
            int openServerTasksCount)
        {
            var smapInfo = await smapInfoService.GetAsync(token.TokenId).ConfigureAwait(false);
            // The current user's email comes from the active token of the smap info; without it
            // the method throws an InvalidOperationException that has no message.
            var email = smapInfo?.ActiveToken?.UserEmail;

            if (email == null)
            {
                throw new InvalidOperationException();
            }

            // Email addresses are compared case-insensitively, so different letter case still
            // counts as sending to oneself.
            var isSubmittingTaskToSelf = email
                .Equals(dataRecord.SubmissionRequest?.Recipient.Email, StringComparison.OrdinalIgnoreCase);

            if (isSubmittingTaskToSelf)
            {
                // The submission is removed first, and its returned server revision is the one
                // used to associate the task with this runtime; the server reply is then written
                // back locally.
                updatedRecord = await dataRecordService.RemoveSubmissionAsync(token, localRecordId).ConfigureAwait(false);

                var serverDataRecordState = await transferManager
                    .AssociateTaskToRuntimeAsync(token, serverRecordId, updatedRecord.ServerRevision).ConfigureAwait(false);

                updatedRecord = await dataRecordService.UpdateFromServerAsync(token, localRecordId, serverDataRecordState).ConfigureAwait(false);
            }

            // Both operands are plain booleans, so the non-short-circuit & gives the same result
            // as &&. A task sent to oneself and a draft sent to someone else leave the counter
            // unchanged.
            if (dataRecord.IsDraft & isSubmittingTaskToSelf)
            {
                await smapInfoService.SetOpenServerTasksCountAsync(token.TokenId, openServerTasksCount + 1).ConfigureAwait(false);
            }
            else if (dataRecord.IsTask && !isSubmittingTaskToSelf)
            {
                await smapInfoService.SetOpenServerTasksCountAsync(token.TokenId, openServerTasksCount - 1).ConfigureAwait(false);
            }

            return updatedRecord;
        }

        /// <summary>
        /// Creates the record on the server when it has no server id; otherwise refreshes its
        /// server state, rejects records that are gone, completed or bound to another runtime, and
        /// re-sends the data only when it changed since the last send.
        /// </summary>
        private async Task<(DataRecord?, System.Collections.Generic.List<Guid>)> UploadDataRecordAsync(
            DataRecord dataRecord,
            Guid localRecordId,
            SmapVersionDescriptor smapVersionDescriptor)
        {
            if (dataRecord.ServerRecordId == null)
            {
                return (await CreateDataRecordAsync(dataRecord, smapVersionDescriptor, localRecordId).ConfigureAwait(false));
            }

            // A record the server no longer knows comes back from MarkAsRemovedFromServerAsync
            // with a null missing-file list.
            var (record, missing) = await UpdateStateFromServerAsync(dataRecord, smapVersionDescriptor, localRecordId).ConfigureAwait(false);

            if (record == null)
            {
                throw new DataRecordUploadCanceledException();
            }

            if (record.CompletedDate != null)
            {
                throw new DataRecordUploadCanceledException();
            }

            if (record.IsRemovedFromServer)
            {
                throw new DataRecordUploadCanceledException();
            }

            // A record bound to another runtime instance is rejected, so this runtime only updates
            // server records bound to its own id.
            var id = await runtimeInitializer.GetOrCreateRuntimeIdAsync().ConfigureAwait(false);

            if (record.RuntimeInstanceId != id)
            {
                throw new DataRecordUploadCanceledException();
            }

            // For example, a record edited after its last send has a ModifiedDate newer than
            // LastSentModifiedDate and is uploaded again; the missing files then come from the
            // update reply.
            if (record.ModifiedDate != record.LastSentModifiedDate)
            {
                return await UpdateDataRecordAsync(record, smapVersionDescriptor, localRecordId).ConfigureAwait(false);
            }

            // Unchanged records keep the missing-file list from the state query.
            return (record, missing);
        }

        private async Task UploadAttachedFilesAsync(
            Guid localRecordId,
            SmapVersionDescriptor smapVersionDescriptor,
            DataRecord dataRecord,
            System.Collections.Generic.ICollection<Guid> missing)
        {
            // A null or empty list means the server already holds every file.
            if (missing is not { Count: > 0 })
            {
                return;
            }

            var serverRecordId = GetServerRecordId(dataRecord);

            // Only single-file fields anywhere in the record data whose FileId is listed are sent;
            // listed ids with no matching field are ignored, and record data of null throws.
            var files = (dataRecord.Data ?? throw new InvalidOperationException()).GetDataOfSingleFilesRecursive()
                .Where(f => missing.Contains(f.FileId));

            foreach (var file in files)
            {
                var retryCount = 0;
                // Each file is tried up to four times: DataValidationException is caught while
                // retryCount is 0, 1 or 2, and a fourth failure propagates. Other exceptions
                // propagate at once.
                while (true)
                {
                    try
                    {
                        await UploadFileAsync(file, localRecordId, serverRecordId, smapVersionDescriptor).ConfigureAwait(false);
                        break;
                    }
                    catch (DataValidationException) when (retryCount < 3)
                    {
                        retryCount += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Streams one attachment from local storage to the server through the reader callback and
        /// turns a failed read into an exception.
        /// </summary>
        private async Task UploadFileAsync(SingleFileDataField file, Guid localRecordId, Guid serverRecordId, SmapVersionDescriptor smapVersionDescriptor)
        {
            var (tokenId, smapVersion, token) = smapVersionDescriptor;
            // Holds the exception from the send callback; if the reader reports failure without
            // the callback failing, this plain Exception is what gets thrown.
            var exception = new Exception();
            if (!await recordAttachmentFileService
                .ReadAssetFileAsync(
                    token,
                    localRecordId,
                    file.FileId,
                    async stream =>
                    {
                        try
                        {
                            await transferManager.SendDataRecordFileAsync(
                                tokenId,
                                smapVersion,
                                serverRecordId,
                                file.FileId,
                                stream)
                                .ConfigureAwait(false);
                        }
                        catch (Exception e)
                        {
                            // The error is kept before rethrowing, so the caller sees the original
                            // exception type, which lets DataValidationException reach the retry
                            // filter in UploadAttachedFilesAsync.
                            exception = e;
                            throw;
                        }

                        return true;
                    })
                .ConfigureAwait(false))
            {
                throw exception;
            }
        }

        /// <summary>
        /// Sends a new record built from the local one and stores the server reply locally; the
        /// reply's MissingFiles lists the attachments still to be sent.
        /// </summary>
        private async Task<(DataRecord?, System.Collections.Generic.List<Guid>)> CreateDataRecordAsync(
            DataRecord dataRecord,
            SmapVersionDescriptor smapVersionDescriptor,
            Guid localRecordId)
        {
            var (tokenId, smapVersion, token) = smapVersionDescriptor;
            var serverDataRecord = ServerDataRecord.Create(dataRecord);

            var serverDataRecordState = await transferManager
                .CreateRecordAsync(serverDataRecord, tokenId, smapVersion)
                .ConfigureAwait(false);

            return (await dataRecordService.UpdateAfterUploadAsync(token, localRecordId, serverDataRecordState).ConfigureAwait(false),
                serverDataRecordState.MissingFiles);
        }

        /// <summary>
        /// Sends the full local record over the existing server record and returns the locally
        /// stored result together with the files the server still lacks.
        /// </summary>
        private async Task<(DataRecord?, System.Collections.Generic.List<Guid>?)> UpdateDataRecordAsync(
            DataRecord dataRecord,
            SmapVersionDescriptor smapVersionDescriptor,
            Guid localRecordId)
        {
            var (tokenId, smapVersion, token) = smapVersionDescriptor;
            var serverRecordId = GetServerRecordId(dataRecord);

            var serverDataRecord = ServerDataRecord.Create(dataRecord);

            var serverDataRecordState = await transferManager
                .UpdateRecordAsync(serverDataRecord, tokenId, smapVersion, serverRecordId)
                .ConfigureAwait(false);

            return (await dataRecordService.UpdateAfterUploadAsync(token, localRecordId, serverDataRecordState).ConfigureAwait(false),
                serverDataRecordState.MissingFiles);
        }

        /// <summary>
        /// Reads the server's transfer state without sending record data; a record the server
        /// cannot find is marked as removed locally instead of failing.
        /// </summary>
        private async Task<(DataRecord?, System.Collections.Generic.List<Guid>?)> UpdateStateFromServerAsync(
            DataRecordHeaderPersistentModel dataRecord,
            SmapVersionDescriptor smapVersionDescriptor,
            Guid localRecordId)
        {
            var (tokenId, smapVersion, token) = smapVersionDescriptor;

            var serverRecordId = GetServerRecordId(dataRecord);

            try
            {
                var serverDataRecordState = await transferManager
                    .GetDataRecordTransferStateAsync(tokenId, smapVersion, serverRecordId)
                    .ConfigureAwait(false);

                return (await dataRecordService.UpdateFromServerAsync(token, localRecordId, serverDataRecordState).ConfigureAwait(false),
                    serverDataRecordState.MissingFiles);
            }
            catch (ServerDataRecordNotFoundException)
            {
                // No missing-file list is returned here, so UploadAttachedFilesAsync would have
                // nothing to send for this record.
                return (await dataRecordService.MarkAsRemovedFromServerAsync(token, localRecordId).ConfigureAwait(false),
                    null);
            }
        }

        /// <summary>
        /// Every server call for an existing record needs this id; a record never created on the
        /// server throws here.
        /// </summary>
        private static Guid GetServerRecordId(DataRecordHeaderPersistentModel dataRecord)
            => dataRecord.ServerRecordId ?? throw new InvalidOperationException("DataRecord hat keine ServerRecordId.");

        /// <summary>
        /// Virtual so a subclass can change how completion is reported; the argument is the token
        /// id, not the record id.
        /// </summary>
        protected virtual void OnDataRecordCompleted(Guid tokenId)
        {
            this.DataRecordCompleted?.Invoke(this, tokenId);
        }

        /// <summary>
        /// Bundles the token id, its non-null version and the token so each step can deconstruct
        /// them in that order.
        /// </summary>
        private record SmapVersionDescriptor(Guid TokenId, VersionInfo Version, TokenDescriptor Token)
        {
            private const string ArgumentExceptionMessage = "{0} of type {1} must be set.";

            public static SmapVersionDescriptor Create(TokenDescriptor tokenDescriptor)
            {
                // The version is checked once here, so later steps can rely on a non-null Version.
                var version = tokenDescriptor.Version;
                if (version is null)
                {
                    throw new ArgumentException(ArgumentExceptionMessage.FormatWith(nameof(tokenDescriptor.Version), nameof(TokenDescriptor)), nameof(tokenDescriptor));
                }

                return new(tokenDescriptor.TokenId, version, tokenDescriptor);
            }
        }
    }
}
