/*
 * Reads, writes and lists data records stored as JSON, with one folder per record id under the
 * token's data records folder. GetAsync and GetHeaderAsync go through the shared InternalGetAsync
 * and parse the same draft file that SaveAsync writes; they differ only in the type they
 * deserialize into. A read can fail because it yields null or because the JSON doesn't parse.
 * Either failure becomes a SmapDataRecordNotFoundException that names the expected file and, if
 * the record folder exists, lists the files found in it.
 */
#region Auto Generated Code

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Logging;

#endregion

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    public class DataRecordRepo : AbstractIoRepoBase, IDataRecordRepo
    {
        public DataRecordRepo(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, IJSONFileValidator jsonFileValidator, ILogService logService) : base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
            if (fileStorage == null) throw new ArgumentNullException(nameof(fileStorage));
            if (fileStorageAsync == null) throw new ArgumentNullException(nameof(fileStorageAsync));
            if (jsonFileValidator == null) throw new ArgumentNullException(nameof(jsonFileValidator));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
        }

        public Task<Model.Data.DataRecord.DataRecord> GetAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            return InternalGetAsync<Model.Data.DataRecord.DataRecord>(token, recordId);
        }

        public Task<DataRecordHeader> GetHeaderAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            return InternalGetAsync<DataRecordHeader>(token, recordId);
        }

        public Task SaveAsync(TokenDescriptor token, Guid recordId, Model.Data.DataRecord.DataRecord dataRecord)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            if (dataRecord == null) throw new ArgumentNullException(nameof(dataRecord));

            // This writes to the draft path, the same path InternalGetAsync reads, so the next
            // GetAsync returns the record saved here.
            var filePath = StorageFolders.GetSmapDraftDataRecordFilePath(token, recordId);
            return WriteJsonAsync(dataRecord, filePath, true);
        }

        public void DeleteFolder(TokenDescriptor token, Guid dataRecordId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            String folderPath = StorageFolders.GetSmapDataRecordFolderPath(token, dataRecordId);
            // A missing folder is a no-op, not an error. An existing folder is removed recursively
            // with all its contents.
            if (FileStorage.FolderExists(folderPath))
            {
                FileStorage.DeleteFolder(folderPath, true);
            }
        }

        public IEnumerable<Guid> GetRecordIdsForVersion(TokenDescriptor token)
        {
            // The method uses yield, so none of its body runs until the caller starts enumerating
            // the result, and that includes this token check.
            if (token == null) throw new ArgumentNullException(nameof(token));

            var dataRecordsFolder = StorageFolders.GetSmapDataRecordsFolder(token);

            if (!FileStorage.FolderExists(dataRecordsFolder))
            {
                yield break;
            }
            
            foreach (var folder in FileStorage.GetFoldersIn(dataRecordsFolder))
            {
                // Only the last path segment of each subfolder is parsed. For example, a folder
                // ending in "3f2504e0-4f89-11d3-9a0c-0305e82c3301" yields that id, while a folder
                // named "temp" is skipped without error.
                if(Guid.TryParse(folder.Split(Path.DirectorySeparatorChar).LastOrDefault(), out Guid id))
                    yield return id;
            }
        }

        private async Task<TDataRecord> InternalGetAsync<TDataRecord>(TokenDescriptor token, Guid recordId) where TDataRecord : DataRecordHeader
        {
            var filePath = StorageFolders.GetSmapDraftDataRecordFilePath(token, recordId);
            try
            {
                var dataRecord = await ReadJsonAsync<TDataRecord>(filePath).ConfigureAwait(false);

                // A null result from ReadJsonAsync is handled the same way as a missing record.
                if (dataRecord == null)
                {
                    throw CreateNotFoundException(token, recordId);
                }

                return dataRecord;
            }
            catch (JsonException ex)
            {
                // Only parse failures are converted here, and the original exception is kept as
                // the inner exception. Any other exception from the read passes through unchanged.
                throw CreateNotFoundException(token, recordId, ex);
            }
        }
        
        private SmapDataRecordNotFoundException CreateNotFoundException(TokenDescriptor token, Guid recordId)
        {
            var filePath = StorageFolders.GetSmapDraftDataRecordFilePath(token, recordId);
            var dataRecordFolder = StorageFolders.GetSmapDataRecordFolderPath(token, recordId);

            // If the record folder is absent, the exception carries only the expected file path.
            // Otherwise it also lists the files in the folder, which shows the case of a folder
            // that exists without its draft file.
            if (!FileStorage.FolderExists(dataRecordFolder))
            {
                return new SmapDataRecordNotFoundException(filePath);
            }

            var files = FileStorage.GetFilesIn(dataRecordFolder).ToList();
            return new SmapDataRecordNotFoundException(filePath, files);
        }

        /// <summary>
        /// Works like the overload above, but also keeps the JSON failure as the inner exception.
        /// </summary>
        private SmapDataRecordNotFoundException CreateNotFoundException(TokenDescriptor token, Guid recordId, Exception ex)
        {
            var filePath = StorageFolders.GetSmapDraftDataRecordFilePath(token, recordId);
            var dataRecordFolder = StorageFolders.GetSmapDataRecordFolderPath(token, recordId);

            if (!FileStorage.FolderExists(dataRecordFolder))
            {
                return new SmapDataRecordNotFoundException(filePath, ex);
            }

            var files = FileStorage.GetFilesIn(dataRecordFolder).ToList();
            return new SmapDataRecordNotFoundException(filePath, files, ex);
        }
    }
}
