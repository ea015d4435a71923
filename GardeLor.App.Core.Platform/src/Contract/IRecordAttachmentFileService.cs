namespace GardeLor.App.Core.Platform.Contract
{
    #region

    using System;
    using System.IO;
    using System.Threading.Tasks;
    using GardeLor.App.Core.Model.SmapToken;

    #endregion

    /// <summary>
    /// Service which allows storing binary files inside a data record
    /// </summary>
    public interface IRecordAttachmentFileService
    {
        /// <summary>
        /// Saves the asset file of a given field and record to the local storage
        /// </summary>
        /// <param name="token"></param>
        /// <param name="dataRecordId">The data record identifier.</param>
        /// <param name="fileId">The field identifier.</param>
        /// <param name="stream">The stream.</param>
        /// <returns>Returns the full local path of the file (fully qualified)</returns>
        Task<string> SaveAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId, Stream stream);

        /// <summary>
        /// Reads an asset file
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="dataRecordId">The data record identifier.</param>
        /// <param name="fileId">The field identifier.</param>
        /// <param name="readFunc">The function which reads the asset</param>
        /// <returns></returns>
        Task<bool> ReadAssetFileAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId, Func<Stream, Task<bool>> readFunc);

        /// <summary>
        /// Deletes the asset file
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="dataRecordId">The data record identifier.</param>
        /// <param name="fileId">The field identifier.</param>
        /// <returns></returns>
        Task DeleteAssetFileAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId);

        /// <summary>
        /// Gets the path of the data record asset file.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="dataRecordId">The data record identifier.</param>
        /// <param name="fileId">The field identifier.</param>
        /// <returns></returns>
        string GetAssetFileFullPath(TokenDescriptor token, Guid dataRecordId, Guid fileId);

        /// <summary>
        /// Ensures the folder.
        /// </summary>
        /// <param name="path">The path.</param>
        void EnsureFolder(string path);

        /// <summary>
        /// Gets the checksum of an asset file
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="dataRecordId">The data record identifier.</param>
        /// <param name="fileId">The field identifier.</param>
        /// <returns>The checksum</returns>
        Task<string> GetChecksumOfAssetFileAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId);

        /// <summary>
        /// Gets the size of the given file in bytes.
        /// </summary>
        /// <param name="path">The path, must not be null or empty</param>
        /// <returns>Returns a ulong with the file size.</returns>
        ulong GetFileSize(string path);
    }
}
