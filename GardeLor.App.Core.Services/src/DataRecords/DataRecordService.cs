/*
 * Keeps each token's local data records and manages their lifecycle: drafts, content edits,
 * marking for send or forwarding, deletion, error state, and merging state reported by the server.
 * Most public methods await CriticalSection.CreateAsync(this) and hold it until they return. The
 * private Internal* helpers take no section of their own, so a public method can chain several of
 * them under the one it already holds. Every save and delete ends in RecordChanged, and work that
 * reaches the server goes through the lazily resolved job queue: UploadDataRecordJob for sending
 * or forwarding and RecordDeleteJob for deletes of records the server knows.
 */
using Newtonsoft.Json;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.Error;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Platform.EventArgs;
using GardeLor.App.Core.Repo.Storage.Repo.DataRecord;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using static GardeLor.App.Core.Shared.Exception.DataValidationException;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Json;
using GardeLor.App.Core.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TypeNameHandling = Newtonsoft.Json.TypeNameHandling;

namespace GardeLor.App.Core.Services.DataRecords
{
    using Queue = GardeLor.App.Core.Services.Queue.Scheduler.Queue;

    /// <summary>
    /// Registered for IDataRecordService with singleton behaviour, so callers share this one
    /// instance and the critical section taken on it.
    /// </summary>
    [GardeLor.App.Core.Shared.IoC.Service(typeof(IDataRecordService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public sealed class DataRecordService : IDataRecordService
    {
        private readonly IDataRecordRepo dataRecordRepo;
        /// <summary>
        /// Resolved only on first access through JobQueue, so building this service does not build
        /// the queue.
        /// </summary>
        private readonly Lazy<Queue> queue;
        /// <summary>
        /// Used only to read this device's runtime id when checking revisions of records assigned
        /// to a device.
        /// </summary>
        private readonly IRuntimeInitializer runtimeInitializer;
        private readonly ILogService logService;

        private readonly IClock clock;
        /// <summary>
        /// Produces the initial title for new drafts from the token and the creation instant.
        /// </summary>
        private readonly IDataRecordTitleGenerator dataRecordTitleGenerator;

        /// <summary>
        /// Only checks each dependency for null and stores it; no work is started here.
        /// </summary>
        public DataRecordService(IDataRecordRepo dataRecordRepo,
            Lazy<Queue> queue,
            IRuntimeInitializer runtimeInitializer,
            ILogService logService,
            IClock clock,
            IDataRecordTitleGenerator dataRecordTitleGenerator)
        {
            this.dataRecordRepo = dataRecordRepo ?? throw new ArgumentNullException(nameof(dataRecordRepo));
            this.queue = queue ?? throw new ArgumentNullException(nameof(queue));
            this.runtimeInitializer = runtimeInitializer ?? throw new ArgumentNullException(nameof(runtimeInitializer));
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));
            this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
            this.dataRecordTitleGenerator = dataRecordTitleGenerator ?? throw new ArgumentNullException(nameof(dataRecordTitleGenerator));
        }

        /// <summary>
        /// Handlers return a Task that is awaited, so a save or delete does not complete until the
        /// handler's task does. The record argument is null when a record was deleted.
        /// </summary>
        public event Func<RecordChangedEventArg, Task> RecordChanged;

        private Queue JobQueue => queue.Value;

        /// <summary>
        /// Unlike GetEditableDataRecordAsync, this does not catch SmapDataRecordNotFoundException,
        /// so a missing record reaches the caller as that exception.
        /// </summary>
        public async Task<DataRecord> GetAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            return await InternalGetAsync(token, recordId).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no critical section; callers must already hold the one from their public entry
        /// point.
        /// </summary>
        private Task<DataRecord> InternalGetAsync(TokenDescriptor token, Guid recordId) => dataRecordRepo.GetAsync(token, recordId);

        /// <summary>
        /// A missing record gives null. For the user a record stops being editable once it is sent,
        /// forwarded or completed; the uploader (forUpload) gets it in any state and checks it
        /// itself.
        /// </summary>
        public async Task<DataRecord> GetEditableDataRecordAsync(TokenDescriptor token, Guid recordId, bool forUpload)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            DataRecord record;
            try
            {
                record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            }
            catch (SmapDataRecordNotFoundException)
            {
                return null;
            }

            // Forwarding counts as soon as a SubmissionRequest exists, even before it is
            // completed. RemoveSubmissionAsync and ConvertFailedForEditAsync set it back to null,
            // which can make the record editable again.
            if (!forUpload && (record.HasSendDate || record.SubmissionRequest != null || record.CompletedDate.HasValue))
            {
                return null;
            }

            return record;
        }

        public async Task<DataRecordHeader> GetHeaderAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            return await dataRecordRepo.GetHeaderAsync(token, recordId).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no critical section and returns the repo's sequence as is.
        /// </summary>
        public IEnumerable<Guid> GetRecordIdsForVersion(TokenDescriptor token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            return dataRecordRepo.GetRecordIdsForVersion(token);
        }
        /// <summary>
        /// Removes only UploadDataRecordJob entries for this record; a queued RecordDeleteJob is
        /// left in place. Callers hold the critical section, so no new upload for the record can be
        /// queued by this service while the removal runs.
        /// </summary>
        private async Task RemoveJobsAsync(Guid recordId)
        {
            var jobs = (await JobQueue.GetJobsOfTypeAsync<UploadDataRecordJob>().ConfigureAwait(false)).Where(x => x.DataRecordId == recordId);
            foreach (var job in jobs)
            {
                await JobQueue.RemoveJobAsync(job).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A missing record counts as already deleted and returns quietly. The method then either
        /// removes the folder outright or performs a soft delete, chosen as shown below.
        /// </summary>
        public async Task MarkAsDeletedAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            DataRecord record;
            try
            {
                record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            }
            catch (SmapDataRecordNotFoundException)
            {
                //already done
                return;
            }

            // A task may be deleted only if it is completed or its forwarding has been completed.
            // For example, a task with no CompletedDate and a SubmissionRequest whose
            // SubmissionCompletedDate is null throws; the same task with a submission completed
            // date passes.
            if (record.RecordType == RecordTypeEnum.Task)
            {
                if (!record.CompletedDate.HasValue)
                {
                    if (record.SubmissionRequest?.SubmissionCompletedDate == null)
                    {
                        throw new InvalidOperationException("Uncompleted tasks can not be deleted");
                    }
                }
            }

            // Pending uploads are dropped before either branch, so the queue no longer holds an
            // upload for a record that is being removed or flagged as deleted.
            await RemoveJobsAsync(recordId).ConfigureAwait(false);
            // A hard delete happens when the server never got the record (no ServerRecordId) or
            // when it is already finished there. Example: ServerRecordId set, not completed and
            // not forwarded takes the else branch, stamps DeletedOn, saves, and queues a
            // RecordDeleteJob.
            if (!record.ServerRecordId.HasValue || record.CompletedDate != null || record.SubmissionRequest?.SubmissionCompletedDate != null)
            {
                await InternalDeleteAsync(token, recordId).ConfigureAwait(false);
            }
            else
            {
                record.DeletedOn = clock.Now();
                await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
                await JobQueue.AddJobAsync(new RecordDeleteJob(token, recordId)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes the folder directly, without the task check, job cleanup or server delete job
        /// that MarkAsDeletedAsync applies.
        /// </summary>
        public async Task DeleteAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            await InternalDeleteAsync(token, recordId).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null for a missing record. The two InvalidOperationExceptions are not caught
        /// here because only the not-found exception is handled.
        /// </summary>
        public async Task<DataRecord> MarkAsRemovedFromServerAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            try
            {
                var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
                if (record.CompletedDate.HasValue)
                {
                    throw new InvalidOperationException("completed dataRecord can not be marked as removed from server");
                }

                if (!record.ServerRecordId.HasValue)
                {
                    throw new InvalidOperationException("dataRecord without serverId can not be known by sever and so can not be removed");
                }

                // Clearing SendDate while stamping RemovedFromServer records that the server no
                // longer holds this record.
                record.SendDate = null;
                record.RemovedFromServer = clock.Now();
                await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
                return record;
            }
            catch (SmapDataRecordNotFoundException)
            {
                //already done
                return null;
            }
        }

        /// <summary>
        /// Builds a local record from a server payload under a caller-chosen id. Creation and
        /// modification dates come from the server's client-side dates, not from this device's
        /// clock.
        /// </summary>
        public async Task<DataRecord> CreateFromServerAsync(TokenDescriptor token, Guid recordId, ServerDataRecord serverDataRecord, ServerDataRecordState serverDataRecordState)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (serverDataRecord == null)
            {
                throw new ArgumentNullException(nameof(serverDataRecord));
            }
            if (serverDataRecordState == null)
            {
                throw new ArgumentNullException(nameof(serverDataRecordState));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var dataRecord = new DataRecord
            {
                Data = serverDataRecord.Data,
                Title = serverDataRecord.Title,
                CreatedDate = serverDataRecord.ClientCreatedDate,
                ModifiedDate = serverDataRecord.ClientModifiedDate
            };
            // Checked against the ids the repo lists for this token. An existing id throws instead
            // of overwriting the local record.
            var hasAnyDataRecord = dataRecordRepo.GetRecordIdsForVersion(token).Any(x => x == recordId);
            if (hasAnyDataRecord)
            {
                throw new SmapDataReadException("Datensatz exsistiert bereits");
            }

            dataRecord.UpdateFromServerState(serverDataRecordState);
            // Taking the last-sent date and the revision from the server state makes the new local
            // copy start at the server's revision and modification date.
            dataRecord.LastSentModifiedDate = serverDataRecordState.ClientModifiedDate;
            dataRecord.LocalRevision = serverDataRecordState.Revision;
            await InternalSaveAsync(token, recordId, dataRecord).ConfigureAwait(false);
            return dataRecord;
        }

        public async Task<DataRecord> UpdateContentAsync(TokenDescriptor token, Guid recordId, List<IDataField> recordData)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (recordData == null)
            {
                throw new ArgumentNullException(nameof(recordData));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            return await InternalUpdateContentAsync(token, recordId, recordData).ConfigureAwait(false);
        }
        /// <summary>
        /// Works as an upsert: a missing record is replaced by a new one dated now. That new record
        /// gets no title, unlike drafts from CreateDraftAsync.
        /// </summary>
        private async Task<DataRecord> InternalUpdateContentAsync(TokenDescriptor token, Guid recordId, List<IDataField> recordData)
        {
            DataRecord dataRecord;

            try
            {
                dataRecord = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            }
            catch (SmapDataRecordNotFoundException)
            {
                dataRecord = new DataRecord
                {
                    CreatedDate = clock.Now()
                };
            }

            // Checked after the load, so a designer token is rejected whether or not the record
            // exists, and nothing is saved.
            if (token.IsDesignerToken)
            {
                throw new UnspecifiedSmapException("Datensätze können bei Vorschau smaps nicht gespeichert werden");
            }

            // Once SendDate is set, content can no longer change; ConvertFailedForEditAsync clears
            // it to allow edits again.
            if (dataRecord.HasSendDate)
            {
                throw new SmapDataAlreadySentException("Datensatz kann nicht geändert werden, wurde bereits für Versand markiert");
            }

            // The whole field list is replaced, not merged, and ModifiedDate moves to now on every
            // call, even if the content is the same.
            dataRecord.Data = recordData;
            dataRecord.ModifiedDate = clock.Now();
            await InternalSaveAsync(token, recordId, dataRecord).ConfigureAwait(false);
            return dataRecord;
        }

        /// <summary>
        /// Returns a sent or forwarded record to an editable state. This is refused only once the
        /// server side is finished, either completed or with a completed submission.
        /// </summary>
        public async Task<DataRecord> ConvertFailedForEditAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var dataRecord = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            if (dataRecord.CompletedDate.HasValue)
            {
                throw new InvalidOperationException("dataRecord already sent to backend -> readonly");
            }

            if (dataRecord.SubmissionRequest?.SubmissionCompletedDate != null)
            {
                throw new InvalidOperationException("task Record already submitted to backend -> readonly");
            }
            // Errors, send date and submission request are cleared, and pending uploads removed,
            // before the save. The stored record therefore carries no marker that would queue or
            // block it again.
            dataRecord.ClearErrors();
            dataRecord.SendDate = null;
            dataRecord.SubmissionRequest = null;
            await RemoveJobsAsync(recordId).ConfigureAwait(false);
            await InternalSaveAsync(token, recordId, dataRecord).ConfigureAwait(false);
            return dataRecord;
        }

        /// <summary>
        /// Title, CreatedDate and ModifiedDate all use the same instant. The record is saved under
        /// a fresh Guid, which is returned without the record.
        /// </summary>
        public async Task<Guid> CreateDraftAsync(TokenDescriptor token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var now = clock.Now();
            var newTitle = await dataRecordTitleGenerator.GenerateAsync(token, now).ConfigureAwait(false);
            var newRecord = new DataRecord
            {
                CreatedDate = now,
                ModifiedDate = now,
                Title = newTitle,
                Data = new List<IDataField>()
            };
            var guid = Guid.NewGuid();
            await InternalSaveAsync(token, guid, newRecord).ConfigureAwait(false);
            return guid;
        }


        /// <summary>
        /// Builds the same draft as CreateDraftAsync but never saves it or raises RecordChanged.
        /// The caller gets both id and record because nothing can be loaded back by that id.
        /// </summary>
        public async Task<(Guid recordId, DataRecord record)> CreateDraftForPreviewSmapAsync(TokenDescriptor token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var now = clock.Now();
            var newTitle = await dataRecordTitleGenerator.GenerateAsync(token, now).ConfigureAwait(false);
            var newRecord = new DataRecord
            {
                CreatedDate = now,
                ModifiedDate = now,
                Title = newTitle,
                Data = new List<IDataField>()
            };
            var guid = Guid.NewGuid();
            return (guid, newRecord);
        }


        /// <summary>
        /// Runs the same checks and save as UpdateContentAsync, so an already-sent record or a
        /// designer token throws before SendDate is touched.
        /// </summary>
        public async Task<DataRecord> MarkForSendAsync(TokenDescriptor token, Guid recordId, List<IDataField> recordData)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (recordData == null)
            {
                throw new ArgumentNullException(nameof(recordData));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalUpdateContentAsync(token, recordId, recordData).ConfigureAwait(false);
            // The record is saved twice, once with the content and once with SendDate, so
            // RecordChanged fires twice. The second save happens before the upload job is queued.
            record.SendDate = clock.Now();
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            var uploadJob = new UploadDataRecordJob(token, recordId);
            await JobQueue.AddJobAsync(uploadJob).ConfigureAwait(false);
            return record;
        }

        /// <summary>
        /// Marks the record for forwarding to a recipient and queues an upload. A second call
        /// throws while a request is still set.
        /// </summary>
        public async Task<DataRecord> MarkForSubmissionAsync(TokenDescriptor token,
            Guid recordId,
            TaskRecipient recipient,
            string newTitle = null)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (recipient == null)
            {
                throw new ArgumentNullException(nameof(recipient));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);

            if (record.SubmissionRequest != null)
            {
                throw new SmapDataReadException("Datensatz wurde bereits zum Weiterleiten markiert");
            }

            // Renaming is allowed only for non-task records. Giving a task a new title throws
            // before anything is saved.
            if (newTitle != null)
            {
                if (record.IsTask)
                {
                    throw new InvalidOperationException("dataRecord must not be a task");
                }
                record.Title = newTitle;
                record.ModifiedDate = clock.Now();
            }
            record.SubmissionRequest = new DataRecordSubmissionRequest(clock.Now(), recipient);
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            var uploadJob = new UploadDataRecordJob(token, recordId);
            await JobQueue.AddJobAsync(uploadJob).ConfigureAwait(false);
            return record;
        }

        /// <summary>
        /// Requires an existing request. The completion date stored here is what MarkAsDeletedAsync
        /// and ConvertFailedForEditAsync check to treat the record as finished.
        /// </summary>
        public async Task<DataRecord> CompleteSubmissionAsync(TokenDescriptor token, Guid recordId, Instant submissionCompletedDate)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            if (record.SubmissionRequest == null)
            {
                throw new SmapDataReadException("Datensatz wurde noch nicht zum Weiterleiten markiert.");
            }

            record.SubmissionRequest.SubmissionCompletedDate = submissionCompletedDate;
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            return record;
        }
        /// <summary>
        /// Clears the request but leaves any queued UploadDataRecordJob for the record in place.
        /// </summary>
        public async Task<DataRecord> RemoveSubmissionAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            if (record.SubmissionRequest == null)
            {
                throw new SmapDataReadException("Datensatz wurde noch nicht zum Weiterleiten markiert.");
            }

            record.SubmissionRequest = null;
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            return record;
        }

        /// <summary>
        /// Saves only when something changed: the merge itself or either revision correction. Each
        /// correction is evaluated in its own statement, so both run even when the merge reports no
        /// change.
        /// </summary>
        public async Task<DataRecord> UpdateFromServerAsync(TokenDescriptor token, Guid recordId, ServerDataRecordState serverDataRecordState)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (serverDataRecordState == null)
            {
                throw new ArgumentNullException(nameof(serverDataRecordState));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);

            //update
            var fromServer = record.UpdateFromServerState(serverDataRecordState);
            fromServer |= await EnsureCorrectRevisionWhenAssignedToDeviceAsync(token, record).ConfigureAwait(false);
            fromServer |= EnsureCorrectRevisionWhenCompleted(record);
            if (fromServer)
            {
                await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            }

            return record;
        }

        /// <summary>
        /// Returns true after aligning LocalRevision to ServerRevision only when they differ and
        /// the record's RuntimeInstanceId equals this device's id. Example: server 4, local 3, same
        /// device: the mismatch is logged as an error, local becomes 4, and true is returned. If
        /// the id belongs to another device, nothing changes.
        /// </summary>
        private async Task<bool> EnsureCorrectRevisionWhenAssignedToDeviceAsync(ISmapRelease token, DataRecordHeaderPersistentModel record)
        {
            if (record.ServerRevision == record.LocalRevision)
            {
                return false;
            }

            if (!record.RuntimeInstanceId.HasValue)
            {
                return false;
            }

            var currentId = await runtimeInitializer.GetOrCreateRuntimeIdAsync().ConfigureAwait(false);
            if (record.RuntimeInstanceId != currentId)
            {
                return false;
            }
            logService.Error(DataRecordRevisionMismatchException.Create(token, record, currentId));
            record.LocalRevision = record.ServerRevision;
            return true;
        }

        /// <summary>
        /// A completed record cannot change locally, so a revision gap is closed by taking the
        /// server's value, without logging. Example: completed, server 7, local 5: local becomes 7
        /// and true is returned.
        /// </summary>
        private static bool EnsureCorrectRevisionWhenCompleted(DataRecordHeaderPersistentModel record)
        {
            if (!record.CompletedDate.HasValue)
            {
                return false;
            }

            if (record.ServerRevision == record.LocalRevision)
            {
                return false;
            }

            record.LocalRevision = record.ServerRevision;
            return true;
        }

        /// <summary>
        /// Unlike UpdateFromServerAsync, this always saves. It takes the revision from the server
        /// state, not from the record.
        /// </summary>
        public async Task<DataRecord> UpdateAfterUploadAsync(TokenDescriptor token, Guid recordId, ServerDataRecordState serverDataRecordState)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (serverDataRecordState == null)
            {
                throw new ArgumentNullException(nameof(serverDataRecordState));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);

            //update
            record.UpdateFromServerState(serverDataRecordState);
            // The last-sent marker is the local ModifiedDate as it stands after the merge, whereas
            // CreateFromServerAsync takes the server's client modified date.
            record.LastSentModifiedDate = record.ModifiedDate;
            record.LocalRevision = serverDataRecordState.Revision;
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            return record;
        }

        /// <summary>
        /// Replaces the stored validation result list with the given one rather than appending to
        /// it.
        /// </summary>
        public async Task SetValidationErrorAsync(TokenDescriptor token, Guid recordId, List<ValidationResult> validationErrors)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (validationErrors == null)
            {
                throw new ArgumentNullException(nameof(validationErrors));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            record.ValidationErrors = validationErrors;

            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
        }
        /// <summary>
        /// Appends to the record's error list; errors accumulate until ClearErrors runs in
        /// ConvertFailedForEditAsync or RestartTransmissionAsync.
        /// </summary>
        public async Task SetErrorAsync(TokenDescriptor token, Guid recordId, IDataRecordError error)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (error == null)
            {
                throw new ArgumentNullException(nameof(error));
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            record.Error.Add(error);
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
        }

        /// <summary>
        /// A title equal to the current one returns the record without saving or raising
        /// RecordChanged. ModifiedDate is not changed by a rename.
        /// </summary>
        public async Task<DataRecord> RenameAsync(TokenDescriptor token, Guid recordId, string newTitle)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (newTitle == null)
            {
                throw new ArgumentNullException(nameof(newTitle));
            }

            if (newTitle.IsNullOrWhiteSpace())
            {
                throw new ArgumentNullException("The new name for the record can not be null or whitespace");
            }
            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            if (record.Title == newTitle)
            {
                return record;
            }

            record.Title = newTitle;
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            return record;
        }

        /// <summary>
        /// Pending uploads are removed before errors are cleared and a single fresh upload is
        /// queued. The record then ends with one new upload instead of one added to earlier
        /// uploads.
        /// </summary>
        public async Task RestartTransmissionAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            using var sync = await CriticalSection.CreateAsync(this).ConfigureAwait(false);
            await RemoveJobsAsync(recordId).ConfigureAwait(false);

            var record = await InternalGetAsync(token, recordId).ConfigureAwait(false);
            record.ClearErrors();
            await InternalSaveAsync(token, recordId, record).ConfigureAwait(false);
            await JobQueue.AddJobAsync(new UploadDataRecordJob(token, recordId)).ConfigureAwait(false);
        }
        /// <summary>
        /// The folder removal is synchronous. Listeners are then notified with a null record to
        /// signal the deletion.
        /// </summary>
        private Task InternalDeleteAsync(TokenDescriptor token, Guid recordId)
        {
            dataRecordRepo.DeleteFolder(token, recordId);
            return ExecuteRecordChangedFuncAsync(token, recordId, null);
        }

        /// <summary>
        /// For designer tokens nothing is written to the repo, but RecordChanged still fires with
        /// the in-memory record.
        /// </summary>
        private async Task InternalSaveAsync(TokenDescriptor token, Guid recordId, DataRecord record)
        {
            if (!token.IsDesignerToken)
            {
                await dataRecordRepo.SaveAsync(token, recordId, record).ConfigureAwait(false);
            }
            await ExecuteRecordChangedFuncAsync(token, recordId, record).ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        private async Task ExecuteRecordChangedFuncAsync(TokenDescriptor token, Guid recordId, DataRecordHeader record)
        {
            if (RecordChanged != null)
            {
                var arg = new RecordChangedEventArg(token, recordId, record);
                await RecordChanged.Invoke(arg).ConfigureAwait(false);
            }
        }
    }
}
