/*
 * Base class for migration steps that rewrite files in the MvvmCross file store. Migrator calls
 * ExecuteAsync, which runs the derived InternalExecuteAsync and logs the outcome. Derived steps
 * load and save JSON through ReadJsonAsync and WriteJsonAsync, each running inside a
 * CriticalSection scope for the file path that is disposed when the block ends.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    public abstract class StorageMigrationStepBase : IMigrationStep
    {
        private ILogService logger;

        public abstract int Version { get; }

        protected abstract Task<bool> InternalExecuteAsync();

        protected StorageMigrationStepBase(
            IMvxFileStore fileStorage,
            IMvxFileStoreAsync fileStorageAsync,
            ILogService logger)
        {
            FileStorage = fileStorage;
            FileStorageAsync = fileStorageAsync;
            // Assigning through the Logger setter makes a null logger throw here, before the
            // derived constructor's own checks run; the two stores are not checked in this class.
            Logger = logger;
        }

        private IMvxFileStoreAsync FileStorageAsync { get; }

        public ILogService Logger
        {
            get => logger;
            set => logger = value ?? throw new ArgumentNullException(nameof(value));
        }

        protected IMvxFileStore FileStorage { get; }

        public async Task ExecuteAsync()
        {
            Logger.Info($"Migration Step {Version} startet.");

            // The bool result only chooses the log message; it is neither returned nor thrown, so
            // Migrator records the step's version either way.
            if (await InternalExecuteAsync().ConfigureAwait(false))
            {
                Logger.Info($"Migration Step {Version} finished.");
            }
            else
            {
                Logger.Info($"Migration Step {Version} failed.");
            }
        }

        protected async Task<TContent> ReadJsonAsync<TContent>(string filePath)
        {
            using (await CriticalSection.CreateAsync(filePath).ConfigureAwait(false))
            {
                TryResult<string> result = await FileStorageAsync.TryReadTextFileAsync(filePath).ConfigureAwait(false);

                if (!result.OperationSucceeded)
                {
                    // A failed read yields default(TContent): null for JObject, Guid.Empty for
                    // Guid.
                    return default(TContent);
                }

                // DateParseHandling.None keeps date-like strings as plain strings, so writing a
                // loaded JObject back leaves their text unchanged.
                return JsonConvert.DeserializeObject<TContent>(result.Result, new JsonSerializerSettings
                {
                    DateParseHandling = DateParseHandling.None
                });
            }
        }

        protected async Task WriteJsonAsync<TContent>(TContent content, string filePath)
        {
            using (await CriticalSection.CreateAsync(filePath).ConfigureAwait(false))
            {
                await FileStorageAsync.WriteFileAsync(
                    filePath,
                    JsonConvert.SerializeObject(
                        content,
                        new JsonSerializerSettings
                        {
                            DateTimeZoneHandling = DateTimeZoneHandling.Utc
                        })).ConfigureAwait(false);
            }
        }
    }
}
