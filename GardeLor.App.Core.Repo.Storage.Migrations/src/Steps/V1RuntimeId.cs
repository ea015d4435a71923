/*
 * Migration step 1 moves the runtime id from the runtimeInstance.json file into the settings
 * store. It does nothing when the settings already hold a non-empty id. Otherwise it reads the
 * file as a Guid and, when that gives a non-empty id, stores the id and deletes the file.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
    public class V1RuntimeId : StorageMigrationStepBase
    {
        private readonly IMigrationSettings migrationSettings;

        public V1RuntimeId(
            IMvxFileStore fileStorage,
            IMvxFileStoreAsync fileStorageAsync,
            ILogService logger,
            IMigrationSettings migrationSettings)
            : base(fileStorage, fileStorageAsync, logger)
        {
            if (fileStorage == null)
            {
                throw new ArgumentNullException(nameof(fileStorage));
            }

            if (fileStorageAsync == null)
            {
                throw new ArgumentNullException(nameof(fileStorageAsync));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (migrationSettings == null)
            {
                throw new ArgumentNullException(nameof(migrationSettings));
            }

            this.migrationSettings = migrationSettings;
        }

        public override int Version => 1;

        protected override async Task<bool> InternalExecuteAsync()
        {
            if (migrationSettings.AppSettingsRuntimeId != Guid.Empty)
            {
                // Both return points report success, including for a missing or empty file, so
                // Migrator records version 1 and does not run this step again.
                return true;
            }

            Guid runtimeId = await ReadAndTransformRuntimeInstanceIdFromLegacyFile().ConfigureAwait(false);

            if (runtimeId != Guid.Empty)
            {
                // The id is stored before the file is deleted, so it is kept in at least one place
                // at every moment.
                migrationSettings.AppSettingsRuntimeId = runtimeId;
                FileStorage.DeleteFile(RuntimeInstanceFileName);
            }

            return true;
        }

        private async Task<Guid> ReadAndTransformRuntimeInstanceIdFromLegacyFile()
        {
            Guid runtimeId = await ReadLegacyRuntimeIdAsync().ConfigureAwait(false);

            if (runtimeId == Guid.Empty)
            {
                return Guid.Empty;
            }

            return runtimeId;
        }

        private const string RuntimeInstanceFileName = "runtimeInstance.json";

        public async Task<Guid> ReadLegacyRuntimeIdAsync()
        {
            // A missing file gives Guid.Empty, which the caller treats as nothing to move.
            if (!FileStorage.Exists(RuntimeInstanceFileName))
            {
                return Guid.Empty;
            }

            // The file content must deserialize as a Guid; a failed read also yields Guid.Empty
            // through ReadJsonAsync.
            return await ReadJsonAsync<Guid>(RuntimeInstanceFileName).ConfigureAwait(false);
        }
    }
}
