/*
 * Stores, reads, checksums, locates and deletes the binary attachment files of a data record. Each
 * file is addressed by a token, a record id and a file id, which StorageFolders turns into one
 * storage path. Every method resolves that same path, so the same three values reach the file that
 * SaveAssetFileAsync wrote. Only the save runs under a lock keyed by the file id; the other
 * operations call the base class helpers directly.
 */
#region Auto Generated Code

using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

#endregion

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    /// <summary>
    /// Registered as a single global instance for each of its two interfaces (the repo and the
    /// platform's IRecordAttachmentFileService); the per-file locking it takes in SaveAssetFileAsync
    /// is keyed globally, so both instances share it.
    /// </summary>
    [Service(typeof(IDataRecordAssetRepo), ServiceBehaviour.Singleton, ServiceScope.Every)]
    [Service(typeof(IRecordAttachmentFileService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class DataRecordAssetRepo : AbstractIoRepoBase, IDataRecordAssetRepo, IRecordAttachmentFileService
    {
        /// <summary>
        /// A base call runs before the constructor body, so the base class has already received
        /// these arguments when the null checks run.
        /// </summary>
        public DataRecordAssetRepo(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, IJSONFileValidator jsonFileValidator, ILogService logService) : base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
            if (fileStorage == null) throw new ArgumentNullException(nameof(fileStorage));
            if (fileStorageAsync == null) throw new ArgumentNullException(nameof(fileStorageAsync));
            if (jsonFileValidator == null) throw new ArgumentNullException(nameof(jsonFileValidator));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
        }

        public async Task<String> SaveAssetFileAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId, Stream stream)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            // A second save of the same file id waits here until the first one finishes. The using
            // block disposes the value from CreateAsync when it exits, including when the write
            // throws.
            using (await CriticalSection.CreateAsync(fileId).ConfigureAwait(false))
            {
                var filePath = StorageFolders.GetSmapDataRecordAssetFile(token, dataRecordId, fileId);
                // The caller, and SaveAsync, get back whatever WriteBinaryAsync returns,
                // unchanged.
                return await WriteBinaryAsync(filePath, stream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// IRecordAttachmentFileService's name for SaveAssetFileAsync; returns the checksum.
        /// </summary>
        public Task<String> SaveAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId, Stream stream)
        {
            return SaveAssetFileAsync(token, dataRecordId, fileId, stream);
        }

        public Task<String> GetChecksumOfAssetFileAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            String filePath = StorageFolders.GetSmapDataRecordAssetFile(token, dataRecordId, fileId);
            // Nothing here checks that the file exists, so how a missing file is handled depends
            // on GetCheckSumAsync.
            return GetCheckSumAsync(filePath);
        }

        public Task<Boolean> ReadAssetFileAsync(TokenDescriptor token, Guid dataRecordId, Guid fileId, Func<Stream, Task<Boolean>> readFunc)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            if (readFunc == null) throw new ArgumentNullException(nameof(readFunc));

            String filePath = StorageFolders.GetSmapDataRecordAssetFile(token, dataRecordId, fileId);
            // Reads don't take the save lock, so a read can overlap a save of the same file id.
            return ReadBinaryAsync(filePath, readFunc);
        }

        public String GetAssetFileFullPath(TokenDescriptor token, Guid dataRecordId, Guid fileId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            String filePath = StorageFolders.GetSmapDataRecordAssetFile(token, dataRecordId, fileId);
            // Turns the store-relative path into the platform's native path without checking that
            // the file exists, so it can return a path for a file that was never saved.
            return FileStorage.NativePath(filePath);
        }

        public Task DeleteAssetFileAsync(TokenDescriptor token, Guid recordId, Guid fileId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            String filePath = StorageFolders.GetSmapDataRecordAssetFile(token, recordId, fileId);
            return DeleteFileAsync(filePath);
        }
    }
}
