using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Model.Data.DataRecord.Error;
using System.Linq;
namespace GardeLor.App.Core.Model.Data.DataRecord
{
    public class DataRecordHeader : DataRecordHeaderPersistentModel
    {
        /// <summary>
        /// Returns true if the data record has been user submitted. This means, it was sent
        /// to the server or by schedule. This does not include tasks completions.
        /// </summary>
        [JsonIgnore]
        public bool HasSendDate => SendDate != null;
        [JsonIgnore]
        public bool IsDraft => RecordType == RecordTypeEnum.Record;
        [JsonIgnore]
        public bool IsTask => RecordType == RecordTypeEnum.Task;
        /// <summary>
        /// A record handed to one recipient whose hand-off is not done yet: the upload assigns it
        /// to that user before the commit.
        /// </summary>
        [JsonIgnore]
        public bool IsSingleUserTask => SubmissionRequest != null && SubmissionRequest.SubmissionCompletedDate == null;
        [JsonIgnore]
        public bool IsDeleted => DeletedOn.HasValue;
        [JsonIgnore]
        public bool IsRemovedFromServer => this.RemovedFromServer.HasValue;
        [JsonIgnore]
        public string CreatorMail => CreationHistoryItem?.UserEmail;
        /// <summary>
        /// The first Created entry, and null when History is null or has no such entry.
        /// </summary>
        [JsonIgnore]
        private RecordHistoryItem CreationHistoryItem => History?.FirstOrDefault(hE => hE.Action == RecordHistoryItem.ActionEnum.Created);
        /// <summary>
        /// Takes the latest Assigned entry, so a task that was reassigned shows its last
        /// assignment.
        /// </summary>
        [JsonIgnore] 
        public RecordHistoryItem LastAssignmentHistoryItem =>
            History?.LastOrDefault(hE => hE.Action == RecordHistoryItem.ActionEnum.Assigned);

        [JsonIgnore]
        public bool HasSmapVersionDeletedSendError => Error.OfType<DataRecordSmapVersionDeletedSendError>().Any();
        [JsonIgnore]
        public bool HasSmapVersionDeletedSubmitError => Error.OfType<DataRecordSmapVersionDeletedSubmitError>().Any();
        [JsonIgnore]
        public bool HasSendError => Error.OfType<DataRecordSendError>().Any();
        [JsonIgnore]
        public bool HasSubmitError => Error.OfType<DataRecordSubmitError>().Any();
        [JsonIgnore]
        public bool HasUserNotFoundSubmitError => Error.OfType<DataRecordUserNotFoundSubmitError>().Any();
        [JsonIgnore]
        public bool HasInsufficientPermissionsSubmitError => Error.OfType<DataRecordInsufficientPermissionsSubmitError>().Any();

        /// <summary>
        /// Error is cleared in place rather than replaced, so it stays non-null.
        /// </summary>
        public void ClearErrors()
        {
            this.Error.Clear();
            ValidationErrors = null;
        }
    }
}
