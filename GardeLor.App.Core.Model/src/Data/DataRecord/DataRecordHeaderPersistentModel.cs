/*
 * Holds the persisted state of a data record header: local dates and title, metadata, server
 * identity and revisions, task dates, removal markers, errors and history. UpdateFromServerState
 * merges a state reported by the server into this header field by field. It overwrites the local
 * values and reports whether any of them changed, so a caller can tell whether the header needs
 * saving.
 */
using NodaTime;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Model.Data.DataRecord.Error;
using GardeLor.App.Core.Model.Data.MetaData;
using System.Collections.Generic;
using System.Linq;

namespace GardeLor.App.Core.Model.Data.DataRecord
{
    public abstract class DataRecordHeaderPersistentModel
    {
        private RecordMetaData meta;
        public Instant CreatedDate { get; set; }
        public Instant ModifiedDate { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The last user action receive date to show to the user
        /// </summary>
        public Instant? SendDate { get; set; }
        public DataRecordSubmissionRequest SubmissionRequest { get; set; }

        public RecordMetaData Meta
        {
            // The metadata object is created empty on first read, so a getter never returns null,
            // while assigning null throws.
            get => meta ??= new RecordMetaData();
            set => meta = value ?? throw new System.ArgumentNullException(nameof(value));
        }

        public System.Guid? ServerRecordId { get; set; }
        public Instant? LastSentModifiedDate { get; set; }
        public int LocalRevision { get; set; }
        public int ServerRevision { get; set; }

        public RecordTypeEnum RecordType { get; set; }
        // The runtime instance ID of the server
        public System.Guid? RuntimeInstanceId { get; set; }

        public Instant? ReceivedDate { get; set; }
        public Instant? ReceivedCompletedDate { get; set; }
        public Instant? CompletedDate { get; set; }

        public Instant? DeletedOn { get; set; }

        public Instant? RemovedFromServer { get; set; }

        /// <summary>
        /// Starts as an empty list; the setter rejects null, so Error can be enumerated without a
        /// null check.
        /// </summary>
        List<IDataRecordError> errors = new List<IDataRecordError>();

        public List<IDataRecordError> Error
        {
            get => this.errors;
            set => this.errors = value ?? throw new System.ArgumentNullException(nameof(value));
        }

        public List<DataValidationException.ValidationResult> ValidationErrors { get; set; }
        public IReadOnlyList<RecordHistoryItem> History { get; set; }

        /// <summary>
        /// Returns true when at least one field was overwritten, and false when the header already
        /// matched the server state.
        /// </summary>
        public bool UpdateFromServerState(ServerDataRecordState serverDataRecordState)
        {
            if (serverDataRecordState == null)
                throw new System.ArgumentNullException(nameof(serverDataRecordState));

            bool serverStateChanged = false;

            // Undo Deletion in case the server revived the record / task
            if (RemovedFromServer != null)
            {
                // A server state for this record means the record still exists there, so any
                // earlier removal mark is cleared.
                RemovedFromServer = null;
                serverStateChanged = true;
            }

            // A null local id is adopted from the server. A different non-null id throws, and by
            // then RemovedFromServer has already been cleared.
            if (ServerRecordId != serverDataRecordState.RecordId)
            {
                // This must not happen! we would change a random record!
                if (ServerRecordId != null)
                {
                    throw new SmapDataReadException("DataRecord ServerId stimmt nicht überein.");
                }

                ServerRecordId = serverDataRecordState.RecordId;
                serverStateChanged = true;
            }

            if (RuntimeInstanceId != serverDataRecordState.RuntimeInstanceId)
            {
                RuntimeInstanceId = serverDataRecordState.RuntimeInstanceId;
                serverStateChanged = true;
            }

            if (RecordType != serverDataRecordState.RecordType)
            {
                RecordType = serverDataRecordState.RecordType;
                serverStateChanged = true;
            }

            if (ReceivedDate != serverDataRecordState.ReceivedDate)
            {
                ReceivedDate = serverDataRecordState.ReceivedDate;
                serverStateChanged = true;
            }

            if (ReceivedCompletedDate != serverDataRecordState.ReceivedCompletedDate)
            {
                ReceivedCompletedDate = serverDataRecordState.ReceivedCompletedDate;
                serverStateChanged = true;
            }
            if (CompletedDate != serverDataRecordState.CompletedDate)
            {
                CompletedDate = serverDataRecordState.CompletedDate;
                serverStateChanged = true;
            }

            // Only ServerRevision follows the server; LocalRevision is left unchanged.
            if (ServerRevision != serverDataRecordState.Revision)
            {
                ServerRevision = serverDataRecordState.Revision;
                serverStateChanged = true;
            }

            // With |= the call to UpdateHistory runs even when serverStateChanged is already true,
            // and a true result from earlier steps is kept.
            serverStateChanged |= UpdateHistory(serverDataRecordState.History);

            return serverStateChanged;
        }

        /// <summary>
        /// Returns false when both lists are the same reference or both are null. It also returns
        /// false when they hold equal items in the same order, compared by the record equality of
        /// RecordHistoryItem, and then the local list is kept. Otherwise it replaces the list and
        /// returns true: a null local history and an empty server list give true and an empty
        /// History.
        /// </summary>
        private bool UpdateHistory(IReadOnlyList<RecordHistoryItem> serverRecordHistory)
        {
            if (Equals(History, serverRecordHistory))
            {
                return false;
            }

            if (History != null && serverRecordHistory != null && History.SequenceEqual(serverRecordHistory))
            {
                return false;
            }

            History = serverRecordHistory;
            return true;
        }
    }
}
