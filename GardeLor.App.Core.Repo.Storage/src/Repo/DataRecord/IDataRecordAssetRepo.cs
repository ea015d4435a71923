using System;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    /// <summary>
    /// Interface to describe the repo that's responsible to read or write the asset files of dataRecords.
    /// </summary>
    public interface IDataRecordAssetRepo : IIoRepo
    {
        /// <summary>
        /// Saves the asset file to the specified dataRecordId.
        /// </summary>
        /// <returns>The checksum of the file.</returns>
        /// <param name="token">Token.</param>
        /// <param name="dataRecordId">DataRecord identifier.</param>
        /// <param name="fileId">File identifier.</param>
        /// <param name="stream">Stream.</param>
        Task<string> SaveAssetFileAsync(
            TokenDescriptor token,
            Guid dataRecordId,
            Guid fileId,
            Stream stream);

        /// <summary>
        /// Gets the checksum of asset file stored at the given location.
        /// </summary>
        /// <returns>The checksum.</returns>
        /// <param name="token">token.</param>
        /// <param name="dataRecordId">DataRecord identifier.</param>
        /// <param name="fileId">File identifier.</param>
        Task<string> GetChecksumOfAssetFileAsync(
            TokenDescriptor token,
            Guid dataRecordId,
            Guid fileId);

        /// <summary>
        /// Reads the asset file of the specified dataRecordId.
        /// </summary>
        /// <returns>The result of the read func.</returns>
        /// <param name="token">Token.</param>
        /// <param name="dataRecordId">DataRecord Id.</param>
        /// <param name="fileId">File Id.</param>
        /// <param name="readFunc">Read Func.</param>
        Task<bool> ReadAssetFileAsync(
            TokenDescriptor token,
            Guid dataRecordId,
            Guid fileId,
            Func<Stream, Task<bool>> readFunc);

        /// <summary>
        /// Returns the full path of the asset file.
        /// </summary>
        /// <param name="token">Token.</param>
        /// <param name="dataRecordId">DataRecordId.</param>
        /// <param name="fileId">FileId.</param>
        string GetAssetFileFullPath(
            TokenDescriptor token,
            Guid dataRecordId,
            Guid fileId);

        /// <summary>
        /// Deletes a given asset file in the data record folder
        /// </summary>
        /// <param name="token">tokenDescriptor</param>
        /// <param name="recordId">record id</param>
        /// <param name="fileId">file id</param>
        Task DeleteAssetFileAsync(
            TokenDescriptor token,
            Guid recordId,
            Guid fileId);
    }
}
