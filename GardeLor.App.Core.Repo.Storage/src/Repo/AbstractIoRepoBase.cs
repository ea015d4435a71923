using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Json;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Shared.Security;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    /// <summary>
    /// Base of the repos that keep their data as files in the app's file store. Paths are relative
    /// to the store root (see StorageFolders); a native path from NativePath is accepted as well.
    /// JSON is read and written with the app's own settings (CustomJsonConverter). Reads and synced
    /// writes of a file hold a critical section keyed on its native path.
    /// </summary>
    public abstract class AbstractIoRepoBase : IIoRepo
    {
        protected readonly ILogService logService;
        private readonly IJSONFileValidator jsonFileValidator;

        protected AbstractIoRepoBase(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync,
            IJSONFileValidator jsonFileValidator, ILogService logService)
        {
            FileStorage = fileStorage;
            FileStorageAsync = fileStorageAsync;
            this.jsonFileValidator = jsonFileValidator;
            this.logService = logService;
        }

        protected IMvxFileStore FileStorage { get; }

        protected IMvxFileStoreAsync FileStorageAsync { get; }

        public void EnsureFolder(string filePath)
        {
            // The path names a file; the folder that holds it is created.
            var folderPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folderPath))
            {
                FileStorage.EnsureFolderExists(folderPath);
            }
        }

        public ulong GetFileSize(string filePath)
        {
            return (ulong)new FileInfo(FileStorage.NativePath(filePath)).Length;
        }

        /// <summary>
        /// Replaces the whole file. With syncSave the write holds the file's critical section, so it
        /// cannot interleave with another read or synced write of the same file.
        /// </summary>
        protected Task WriteJsonAsync<T>(T value, string filePath, bool syncSave)
        {
            return WriteTextAsync(CustomJsonConverter.SaveToJson(value), filePath, syncSave);
        }

        protected Task WriteJObjectAsync(JObject jObject, string filePath, bool syncSave)
        {
            return WriteTextAsync(CustomJsonConverter.SaveToJson(jObject), filePath, syncSave);
        }

        /// <summary>
        /// A missing file gives default. A file that is not valid JSON is logged and also gives
        /// default; JSON that does not bind to T throws a JsonException.
        /// </summary>
        protected async Task<T> ReadJsonAsync<T>(string filePath)
        {
            using (await CriticalSection.CreateAsync(FileStorage.NativePath(filePath)).ConfigureAwait(false))
            {
                if (!FileStorage.Exists(filePath))
                {
                    return default;
                }

                if (!await jsonFileValidator.ValidateAsync(FileStorage.NativePath(filePath)).ConfigureAwait(false))
                {
                    logService.Error($"Invalid json file {filePath}");
                    return default;
                }

                var readResult = await FileStorageAsync.TryReadTextFileAsync(filePath).ConfigureAwait(false);
                if (!readResult.OperationSucceeded)
                {
                    return default;
                }

                return CustomJsonConverter.ReadFromJson<T>(readResult.Result);
            }
        }

        /// <summary>
        /// Writes the stream from its current position and returns the MD5 checksum of the written
        /// file.
        /// </summary>
        protected async Task<string> WriteBinaryAsync(string filePath, Stream stream)
        {
            EnsureFolder(filePath);
            await FileStorageAsync.WriteFileAsync(filePath, target => stream.CopyToAsync(target)).ConfigureAwait(false);
            return await GetCheckSumAsync(filePath).ConfigureAwait(false);
        }

        /// <summary>
        /// The stream is only valid inside read; false when the file is missing or cannot be read.
        /// </summary>
        protected Task<bool> ReadBinaryAsync(string filePath, Func<Stream, Task<bool>> read)
        {
            return FileStorageAsync.TryReadBinaryFileAsync(filePath, read);
        }

        /// <summary>
        /// MD5 of the file content as lower-case hex (32 digits); empty when the file is missing.
        /// Stored checksums are compared case-insensitively (SmapAssetRepo.CheckSumEquals).
        /// </summary>
        protected async Task<string> GetCheckSumAsync(string filePath)
        {
            var checkSum = string.Empty;
            await FileStorageAsync.TryReadBinaryFileAsync(filePath, async stream =>
            {
                using var md5 = MD5.Create();
                checkSum = (await md5.ComputeHashAsync(stream).ConfigureAwait(false)).GetHashCodeFromBytes();
                return true;
            }).ConfigureAwait(false);
            return checkSum;
        }

        /// <summary>
        /// Deleting a file that does not exist does nothing.
        /// </summary>
        protected async Task DeleteFileAsync(string filePath)
        {
            using (await CriticalSection.CreateAsync(FileStorage.NativePath(filePath)).ConfigureAwait(false))
            {
                if (FileStorage.Exists(filePath))
                {
                    FileStorage.DeleteFile(filePath);
                }
            }
        }

        private async Task WriteTextAsync(string text, string filePath, bool syncSave)
        {
            if (!syncSave)
            {
                EnsureFolder(filePath);
                await FileStorageAsync.WriteFileAsync(filePath, text).ConfigureAwait(false);
                return;
            }

            using (await CriticalSection.CreateAsync(FileStorage.NativePath(filePath)).ConfigureAwait(false))
            {
                EnsureFolder(filePath);
                await FileStorageAsync.WriteFileAsync(filePath, text).ConfigureAwait(false);
            }
        }
    }
}
