/*
 * Wraps a DataRecordRepo that it builds itself, and is the class registered as IDataRecordRepo, so
 * callers that resolve that interface go through it. Reads of a full record or a header pass
 * through the current-record migrator before they are returned. Saves, deletes, id listing and the
 * file helpers go straight to the inner repo. Each public method checks its reference arguments
 * before it delegates.
 */
#region Auto Generated Code

using System;
using System.Collections.Generic;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
#endregion

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    [Service(typeof(IDataRecordRepo), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class DataRecordRepoMigratorWrapper : IDataRecordRepo
    {
        private readonly ICurrentDataRecordMigrator currentDataRecordMigrator;
        private readonly DataRecordRepo dataRecordRepo;

        public DataRecordRepoMigratorWrapper(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, IJSONFileValidator jsonFileValidator, ILogService logService, ICurrentDataRecordMigrator currentDataRecordMigrator)
        {
            if (fileStorage == null) throw new ArgumentNullException(nameof(fileStorage));
            if (fileStorageAsync == null) throw new ArgumentNullException(nameof(fileStorageAsync));
            if (jsonFileValidator == null) throw new ArgumentNullException(nameof(jsonFileValidator));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
            if (currentDataRecordMigrator == null) throw new ArgumentNullException(nameof(currentDataRecordMigrator));

            // The inner repo is created here rather than resolved, so it uses these same
            // dependencies but is not the registered instance.
            this.dataRecordRepo = new DataRecordRepo(fileStorage, fileStorageAsync, jsonFileValidator, logService);
            this.currentDataRecordMigrator = currentDataRecordMigrator;
        }
        
        public void EnsureFolder(string filePath)
        {
            if (filePath == null) throw new ArgumentNullException(nameof(filePath));
            
            dataRecordRepo.EnsureFolder(filePath);
        }

        public ulong GetFileSize(string filePath)
        {
            if (filePath == null) throw new ArgumentNullException(nameof(filePath));
            
            return dataRecordRepo.GetFileSize(filePath);
        }

        public void DeleteFolder(TokenDescriptor token, Guid dataRecordId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            dataRecordRepo.DeleteFolder(token, dataRecordId);
        }

        public async System.Threading.Tasks.Task<Model.Data.DataRecord.DataRecord> GetAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            var dataRecord = await dataRecordRepo.GetAsync(token, recordId).ConfigureAwait(false);
            // The migrator runs only after a successful read; if the inner read throws its
            // not-found exception, the migrator is never reached. The object given to the migrator
            // is the one returned, so the caller sees any migration only as changes made to that
            // instance.
            await currentDataRecordMigrator.MigrateAsync(token, dataRecord).ConfigureAwait(false);
            return dataRecord;
        }

        public async System.Threading.Tasks.Task<Model.Data.DataRecord.DataRecordHeader> GetHeaderAsync(TokenDescriptor token, Guid recordId)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            var dataRecordHeader = await dataRecordRepo.GetHeaderAsync(token, recordId).ConfigureAwait(false);
            // Header reads are migrated the same way, with the header type in place of the full
            // record.
            await currentDataRecordMigrator.MigrateAsync(token, dataRecordHeader).ConfigureAwait(false);
            return dataRecordHeader;
        }

        public IEnumerable<Guid> GetRecordIdsForVersion(TokenDescriptor token)
        {
            // Checking the token here makes a null token throw at the call itself. The inner
            // method is an iterator, so it would throw only once enumeration starts.
            if (token == null) throw new ArgumentNullException(nameof(token));

            return dataRecordRepo.GetRecordIdsForVersion(token);
        }

        public System.Threading.Tasks.Task SaveAsync(TokenDescriptor token, Guid recordId, Model.Data.DataRecord.DataRecord dataRecord)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            if (dataRecord == null) throw new ArgumentNullException(nameof(dataRecord));

            // Records are saved as given, with no migration step on the way out.
            return dataRecordRepo.SaveAsync(token, recordId, dataRecord);
        }
    }
}
