/*
 * Registers migration version 9 as a step that changes nothing in storage and always reports
 * success.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class V9DefaultValue2Formula_Empty : StorageMigrationStepBase
    {
        public V9DefaultValue2Formula_Empty(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, ILogService logger)
            : base(fileStorage, fileStorageAsync, logger)
        {
            // The arguments are only forwarded to the base class; this step itself never uses
            // them.
            if (fileStorage == null)
                throw new ArgumentNullException(nameof(fileStorage));

            if (fileStorageAsync == null)
                throw new ArgumentNullException(nameof(fileStorageAsync));

            if (logger == null)
                throw new ArgumentNullException(nameof(logger));
        }

        public override int Version => 9;

        /// <summary>
        /// Completes immediately with true and reads no files, so running version 9 has no effect
        /// on stored data.
        /// </summary>
        protected override Task<bool> InternalExecuteAsync()
        {
            return Task.FromResult(true);
        }
    }
}
