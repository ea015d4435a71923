/*
 * Migration step 2 does no work and always reports success, so running it only lets Migrator
 * record version 2 before later steps run.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
    public class V2PageTypes_Empty : StorageMigrationStepBase
    {
        public V2PageTypes_Empty(
            IMvxFileStore fileStorage,
            IMvxFileStoreAsync fileStorageAsync,
            ILogService logger)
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
        }

        public override int Version => 2;

        /// <summary>
        /// Returning an already completed task fits the Task&lt;bool&gt; contract of the base class
        /// without an async state machine.
        /// </summary>
        protected override Task<bool> InternalExecuteAsync()
        {
            return Task.FromResult(true);
        }
    }
}
