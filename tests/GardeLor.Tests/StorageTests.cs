/*
 * Tests that run the storage repositories directly on real files in a fresh temp folder per test
 * instance, with a container only where reading record fields needs one. Each test builds a
 * repository on one MvxFileStore passed for both file-store parameters, writes, and reads back,
 * often through a second repository instance so the result does not depend on the writing
 * instance. Private helpers provide an in-memory external storage for backups and a log that
 * discards every message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Storage.Repo.DataRecord;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Json;
using GardeLor.App.Core.Shared.Logging;
using MvvmCross.Plugin.File;
using NodaTime;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// The 003 repositories on real files: a file store rooted in a fresh temp folder per test.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format keeps each test instance's folder apart from the others and from
        /// earlier runs.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "gardelor-storage-" + Guid.NewGuid().ToString("N"));
        private readonly MvxFileStore store;
        private readonly IJSONFileValidator validator = new JSONFileValidator();
        private readonly ILogService log = new NullLog();
        /// <summary>
        /// Version 1.2 becomes the folder name "1.2" that the package test checks.
        /// </summary>
        private readonly TokenDescriptor token = new TokenDescriptor { TokenId = Guid.NewGuid(), Version = new VersionInfo(1, 2), Name = "Garden" };

        public StorageTests()
        {
            // The store is rooted at the temp folder; every path the repositories use is relative
            // to it.
            store = new MvxFileStore(root);
        }

        public void Dispose()
        {
            // Deletes everything the test wrote; the Exists check covers tests that wrote nothing.
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        [Fact]
        public async Task SmapPackageIsWrittenToItsVersionFolderAndReadBack()
        {
            // A package with no pages but a manifest and format version 3, enough to see which
            // fields survive the round trip.
            var package = new JalrefenPackage(
                new BackendTokenDescriptor { TokenId = token.TokenId, Version = token.Version, Name = token.Name },
                new JalrefenDefinition { FormatVersion = 3, Pages = new List<IPage>(), Manifest = new Manifest { AppName = "Garden care" } });
            var repo = new SmapPackageRepo(store, store, validator, log);

            // The repository takes JSON, so the package is first serialized with the app's own
            // converter.
            var written = await repo.WriteAsync(CustomJsonConverter.SaveToJObject(package));
            var read = await new SmapPackageRepo(store, store, validator, log).GetAppDefinitionForTokenAsync(token);

            Assert.NotNull(written);
            // Layout: "App", the token id as 32 hex digits, the version "1.2", then "smap.json".
            Assert.True(File.Exists(Path.Combine(root, "App", token.TokenId.ToString("N"), "1.2", "smap.json")));
            Assert.True(token.Match(read.Token));
            Assert.Equal("Garden care", read.Definition.Manifest.AppName);
            Assert.Equal(3, read.Definition.FormatVersion);
            Assert.True(token.Match(Assert.Single(repo.GetAllVersionTokensInFolder(token.TokenId, false))));
        }

        [Fact]
        public async Task DataRecordIsSavedAndReadBackWithItsFields()
        {
            // Sets the global container from the assembly holding StringDataField before any
            // record is saved or read.
            IocContainer.Current = new IocContainer(ServiceScope.Runtime, new[] { typeof(StringDataField).Assembly });
            var recordId = Guid.NewGuid();
            var record = new DataRecord
            {
                Title = "Bed 4",
                RecordType = RecordTypeEnum.Task,
                CreatedDate = Instant.FromUtc(2024, 5, 1, 8, 30),
                Data = new List<IDataField> { new StringDataField("plant") { Value = "Tomato" } }
            };
            var repo = new DataRecordRepo(store, store, validator, log);

            await repo.SaveAsync(token, recordId, record);
            var read = await new DataRecordRepo(store, store, validator, log).GetAsync(token, recordId);

            Assert.Equal("Bed 4", read.Title);
            Assert.Equal(RecordTypeEnum.Task, read.RecordType);
            // The Instant is compared exactly, so saving and reading must keep its full precision.
            Assert.Equal(record.CreatedDate, read.CreatedDate);
            var field = Assert.IsType<StringDataField>(Assert.Single(read.Data));
            Assert.Equal(("plant", "Tomato"), (field.BrickId, field.Value));
            // The header read returns the title as well as the full read does.
            Assert.Equal("Bed 4", (await repo.GetHeaderAsync(token, recordId)).Title);
            // Only the one saved record exists for this token's version.
            Assert.Equal(new[] { recordId }, repo.GetRecordIdsForVersion(token));
            // An id with no stored record throws instead of returning null.
            await Assert.ThrowsAsync<SmapDataRecordNotFoundException>(() => repo.GetAsync(token, Guid.NewGuid()));
        }

        [Fact]
        public async Task AssetIsStoredWithItsMd5AndCheckedAgainstTheStoredChecksum()
        {
            var content = Encoding.UTF8.GetBytes("plot map of the garden");
            // Convert.ToHexString produces upper-case hex.
            var md5 = Convert.ToHexString(MD5.HashData(content));
            var assets = new SmapAssetRepo(store, store, validator, log);
            // Size is the byte count: "plot map of the garden" is 22 ASCII characters, so 22 UTF-8
            // bytes.
            var asset = new JalrefenAsset { AssetId = Guid.NewGuid(), Size = (ulong)content.Length, CheckSum = md5 };

            var written = await assets.SaveAssetFileAsync(token, asset, new MemoryStream(content));

            // Written as lower-case hex; the stored checksum (upper-case here) compares regardless of case.
            Assert.Equal(md5.ToLowerInvariant(), written);
            Assert.True(await assets.CheckSmapAssetFileCompleteAndCorrectAsync(token, asset));
            // A checksum of other content no longer matches the stored file, so the check fails.
            asset.CheckSum = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("other")));
            Assert.False(await assets.CheckSmapAssetFileCompleteAndCorrectAsync(token, asset));

            // Record attachments go through the same class under the platform contract.
            IRecordAttachmentFileService attachments = new DataRecordAssetRepo(store, store, validator, log);
            var recordId = Guid.NewGuid();
            var fileId = Guid.NewGuid();
            // The same 22 bytes stored as an attachment give the same lower-case MD5 as the asset.
            Assert.Equal(written, await attachments.SaveAsync(token, recordId, fileId, new MemoryStream(content)));
            Assert.Equal(written, await attachments.GetChecksumOfAssetFileAsync(token, recordId, fileId));
            Assert.Equal((ulong)content.Length, attachments.GetFileSize(attachments.GetAssetFileFullPath(token, recordId, fileId)));
            byte[] readBack = null;
            // The callback copies the stream out while it is handed over, then returns true.
            Assert.True(await attachments.ReadAssetFileAsync(token, recordId, fileId, async s =>
            {
                var copy = new MemoryStream();
                await s.CopyToAsync(copy);
                readBack = copy.ToArray();
                return true;
            }));
            Assert.Equal(content, readBack);
        }

        [Fact]
        public async Task ShownReleaseAnnouncementIdsAccumulateInTheStore()
        {
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();
            var repo = new ReleaseAnnouncementsRepo(store, store, validator, log);

            // With nothing stored, the list is empty rather than an error.
            Assert.Empty(await repo.ReadShownIdsAsync());
            await repo.WriteShownIdsAsync(new[] { first });
            await repo.WriteShownIdAsync(second);
            // Writing an id already present does not add it again: the result is first then
            // second, in write order.
            await repo.WriteShownIdAsync(first);

            // A new instance reads the ids back from the store, not from the writer's memory.
            var shown = await new ReleaseAnnouncementsRepo(store, store, validator, log).ReadShownIdsAsync();
            Assert.Equal(new[] { first, second }, shown.ToArray());
        }

        [Fact]
        public async Task BackupCopiesTheStoreAndRestoreBringsItBack()
        {
            var external = new MemoryExternalStorage();
            var backup = new BackupRepo(store, external);
            store.WriteFile(Path.Combine("App", "appIndex.json"), "[]");
            store.WriteFile("runtime.json", "{}");

            // The backup is written as one file into the external storage, whose name Restore
            // takes below.
            await backup.Backup();
            store.DeleteFile("runtime.json");
            store.WriteFile("added-later.json", "{}");
            // Restoring replaces the store's content: the deleted file comes back and the file
            // added after the backup is gone.
            await backup.Restore(external.Files.Keys.Single());

            Assert.True(store.Exists("runtime.json"));
            Assert.True(store.Exists(Path.Combine("App", "appIndex.json")));
            Assert.False(store.Exists("added-later.json"));
            // A name the external storage does not hold ends in a BackupException.
            await Assert.ThrowsAsync<BackupException>(() => backup.Restore("missing.zip"));
        }

        /// <summary>
        /// Keeps backups in memory, keyed by file name; storing a name again overwrites it.
        /// </summary>
        private sealed class MemoryExternalStorage : IExternalFileStorageService
        {
            public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

            public Task StoreInExternalStorage(Stream stream, string name)
            {
                var copy = new MemoryStream();
                // Copies from the stream's current position, so the caller must hand over a stream
                // positioned at its start.
                stream.CopyTo(copy);
                Files[name] = copy.ToArray();
                return Task.CompletedTask;
            }

            public Task<Stream> GetFromExternalStorage(string fileName)
            {
                // Each read gets a new stream over the stored bytes; an unknown name makes the
                // dictionary indexer throw KeyNotFoundException.
                return Task.FromResult<Stream>(new MemoryStream(Files[fileName]));
            }
        }

        /// <summary>
        /// Discards every message, so repositories can log without output or a container.
        /// </summary>
        private sealed class NullLog : ILogService
        {
            public void Error(string developerMessage, IDictionary<string, string> extraData = default, int callerLineNumber = default, string callerFilePath = default, string callerMemberName = default) { }
            public void Error(Exception exception, IDictionary<string, string> extraData = default, int callerLineNumber = default, string callerFilePath = default, string callerMemberName = default) { }
            public void Error(string developerMessage, Exception exception, IDictionary<string, string> extraData = default, int callerLineNumber = default, string callerFilePath = default, string callerMemberName = default) { }
            public void Info(string developerMessage, IDictionary<string, string> extraData = default) { }
            public void Warning(string developerMessage = default, IDictionary<string, string> extraData = default, int callerLineNumber = default, string callerFilePath = default, string callerMemberName = default) { }
        }
    }
}
