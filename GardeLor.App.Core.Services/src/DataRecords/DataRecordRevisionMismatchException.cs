using System;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared.Exception;

namespace GardeLor.App.Core.Services.DataRecords
{
    /// <summary>
    /// Logged when a record held by this device has another revision locally than on the server,
    /// which should not happen because this device made the last change.
    /// </summary>
    public class DataRecordRevisionMismatchException : BaseJalrefenException
    {
        private DataRecordRevisionMismatchException(string message) : base(message)
        {
        }

        public static DataRecordRevisionMismatchException Create(ISmapRelease token, DataRecordHeaderPersistentModel record, Guid currentRuntimeId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            if (record == null) throw new ArgumentNullException(nameof(record));

            return new DataRecordRevisionMismatchException(
                $"Revision mismatch of record {record.ServerRecordId} (token {token.TokenId}, version {token.Version}) " +
                $"held by runtime {currentRuntimeId}: local revision {record.LocalRevision}, server revision {record.ServerRevision}.");
        }
    }
}
