using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    /// <summary>
    /// Backs up the whole file store (everything below its root: apps, records, assets, messages,
    /// runtime file) as one zip in the device's external storage, and restores such a zip. Every
    /// failure is rethrown as a BackupException.
    /// </summary>
    [Service(typeof(BackupRepo))]
    public class BackupRepo
    {
        private const string BackupFileName = "backup.zip";

        private readonly IMvxFileStore fileStorage;
        private readonly IExternalFileStorageService externalFileStorageService;

        public BackupRepo(IMvxFileStore fileStorage, IExternalFileStorageService externalFileStorageService)
        {
            this.fileStorage = fileStorage ?? throw new ArgumentNullException(nameof(fileStorage));
            this.externalFileStorageService = externalFileStorageService ?? throw new ArgumentNullException(nameof(externalFileStorageService));
        }

        public async Task Backup()
        {
            try
            {
                var root = fileStorage.NativePath(string.Empty);
                // The zip is built in a temporary file outside the store, so it does not include
                // itself.
                using var zip = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite,
                    FileShare.None, 4096, FileOptions.DeleteOnClose);
                ZipFile.CreateFromDirectory(root, zip);
                zip.Position = 0;
                await externalFileStorageService.StoreInExternalStorage(zip, BackupFileName).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new BackupException(ex);
            }
        }

        /// <summary>
        /// Replaces the content of the file store with the content of the given backup.
        /// </summary>
        public async Task Restore(string fileName)
        {
            try
            {
                using var zip = await externalFileStorageService.GetFromExternalStorage(fileName).ConfigureAwait(false);
                var root = fileStorage.NativePath(string.Empty);
                foreach (var file in fileStorage.GetFilesIn(root))
                {
                    fileStorage.DeleteFile(file);
                }

                foreach (var folder in fileStorage.GetFoldersIn(root))
                {
                    fileStorage.DeleteFolder(folder, true);
                }

                ZipFile.ExtractToDirectory(zip, root, true);
            }
            catch (Exception ex)
            {
                throw new BackupException(ex);
            }
        }
    }
}
