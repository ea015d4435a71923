using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    /// <summary>
    /// Interface to describe the repo that's responsible to read or write dataRecords.
    /// </summary>
    public interface IDataRecordRepo : IIoRepo
    {
        /// <summary>
        /// Deletes / overwrites the folder for the given dataRecordId.
        /// </summary>
        /// <param name="token">Token.</param>
        /// <param name="dataRecordId">DataRecord identifier.</param>
        void DeleteFolder(TokenDescriptor token, Guid dataRecordId);

        /// <summary>
        /// Gets the DataRecord based on the recordId.
        /// </summary>
        /// <returns>The DataRecord.</returns>
        /// <param name="token">Token.</param>
        /// <param name="recordId">Record identifier.</param>
        Task<Model.Data.DataRecord.DataRecord> GetAsync(TokenDescriptor token, Guid recordId);

        /// <summary>
        /// Loads only the header of the record, not the full DataRecord returned by GetAsync.
        /// </summary>
        Task<DataRecordHeader> GetHeaderAsync(TokenDescriptor token, Guid recordId);

        /// <summary>
        /// Returns all recordIds for the given version token.
        /// </summary>
        /// <returns>List of recorIds.</returns>
        /// <param name="token">Token.</param>
        IEnumerable<Guid> GetRecordIdsForVersion(TokenDescriptor token);

        /// <summary>
        /// Saves the DataRecord to the local storage.
        /// </summary>
        /// <param name="token">Token.</param>
        /// <param name="recordId">Record identifier.</param>
        /// <param name="dataRecord">DataRecord.</param>
        Task SaveAsync(TokenDescriptor token, Guid recordId, Model.Data.DataRecord.DataRecord dataRecord);
    }
}
