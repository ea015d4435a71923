/*
 * Registers a migration step for version 5 that changes nothing in storage: InternalExecuteAsync
 * returns an already completed true, so the step always reports success.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton)]
    public class V5GlobalAsset_Empty : StorageMigrationStepBase
    {
        public V5GlobalAsset_Empty(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, ILogService logger) : base(fileStorage, fileStorageAsync, logger)
        {
            // These checks run only after the base constructor has already been given the
            // arguments.
            if (fileStorage == null) throw new ArgumentNullException(nameof(fileStorage));
            if (fileStorageAsync == null) throw new ArgumentNullException(nameof(fileStorageAsync));
            if (logger == null) throw new ArgumentNullException(nameof(logger));
        }

        public override int Version => 5;

        protected override Task<bool> InternalExecuteAsync()
        {
            return Task.FromResult(true);
        }
    }
}
