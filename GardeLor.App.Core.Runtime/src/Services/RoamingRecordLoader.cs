/*
 * Pulls one server record, together with the package version it needs and its attached files, into
 * local storage. LoadAsync runs a fixed sequence: install the token's package version if it is
 * missing, download the record, reject it when any field carries client metadata this client does
 * not know, download the record's transfer state, create the local record, then fetch every
 * referenced file. The dataRecord field links the last two steps, because file ids are read from
 * the record that CreateLocalRecordAsync stored. Each instance serves one record id and token,
 * supplied through the Factory delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.Services
{
    /// <summary>
    /// Each resolution yields a fresh loader bound to one server record id and token, so instances
    /// hold no shared state.
    /// </summary>
    [Service(typeof(IRoamingRecordLoader), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class RoamingRecordLoader : IRoamingRecordLoader
    {
        private readonly IDataRecordService dataRecordService;
        private readonly IRecordAttachmentFileService recordAttachmentFileService;
        private readonly ISmapPackageLoader smapPackageLoader;
        private readonly ISmapPackageRepo smapPackageRepo;
        private readonly ITransferManager transferManager;

        /// <summary>
        /// Stays null until CreateLocalRecordAsync completes; DownloadRecordFilesAsync reads its
        /// data, so it must run after creation.
        /// </summary>
        private DataRecord dataRecord;

        public delegate IRoamingRecordLoader Factory(Guid serverRecordId, TokenDescriptor smapToken);

        public RoamingRecordLoader(Guid serverRecordId, TokenDescriptor smapToken, ISmapPackageRepo smapPackageRepo, ITransferManager transferManager, IDataRecordService dataRecordService, IRecordAttachmentFileService recordAttachmentFileService, ISmapPackageLoader smapPackageLoader)
        {
            if (smapToken == null) throw new ArgumentNullException(nameof(smapToken));
            if (smapPackageRepo == null) throw new ArgumentNullException(nameof(smapPackageRepo));
            if (transferManager == null) throw new ArgumentNullException(nameof(transferManager));
            if (dataRecordService == null) throw new ArgumentNullException(nameof(dataRecordService));
            if (recordAttachmentFileService == null) throw new ArgumentNullException(nameof(recordAttachmentFileService));
            if (smapPackageLoader == null) throw new ArgumentNullException(nameof(smapPackageLoader));
            ServerRecordId = serverRecordId;
            SmapToken = smapToken;
            // The version is captured once, so every server call made by this loader uses the
            // version the token had at construction.
            SmapVersion = EnsureNotNull.ForArgumentMember(() => smapToken.Version);

            this.smapPackageRepo = smapPackageRepo;
            this.transferManager = transferManager;
            this.dataRecordService = dataRecordService;
            this.recordAttachmentFileService = recordAttachmentFileService;
            this.smapPackageLoader = smapPackageLoader;
        }

        private Guid ServerRecordId { get; }
        private TokenDescriptor SmapToken { get; }

        public VersionInfo SmapVersion { get; }

        /// <summary>
        /// Validation happens before the state download and before anything local is written, so an
        /// outdated client fails with ClientOutDatedException and leaves no partial local record.
        /// Files are fetched last because their ids come from the created record.
        /// </summary>
        public async Task LoadAsync()
        {
            await EnsureSmapVersionIsInstalledAsync().ConfigureAwait(false);

            var serverDataRecord = await DownloadRecordAsync().ConfigureAwait(false);
            CheckClientToOldForRecord(serverDataRecord);

            var serverDataRecordState = await DownloadRecordStateAsync().ConfigureAwait(false);

            await CreateLocalRecordAsync(serverDataRecord, serverDataRecordState);

            await DownloadRecordFilesAsync().ConfigureAwait(false);
        }

        private async Task<ServerDataRecord> DownloadRecordAsync()
        {
            var serverDataRecord = await transferManager.LoadRecordAsync(SmapToken.TokenId, SmapVersion, ServerRecordId).ConfigureAwait(false);

            // Turning a null response into an exception means the metadata check and record
            // creation never receive null.
            if (serverDataRecord == null)
                throw new ServerDataRecordNotFoundException("Antwort vom Server bei Abruf des DataRecord darf nicht null sein.");

            return serverDataRecord;
        }

        private static void CheckClientToOldForRecord(ServerDataRecord serverDataRecord)
        {
            var dataFields = serverDataRecord.Data;
            // A record with null Data counts as having no fields, so the check passes.
            CheckClientMetadata(dataFields ?? Enumerable.Empty<IDataField>());
        }

        private async Task CreateLocalRecordAsync(ServerDataRecord serverDataRecord, ServerDataRecordState serverDataRecordState)
        {
            this.dataRecord = await dataRecordService.CreateFromServerAsync(SmapToken, ServerRecordId, serverDataRecord, serverDataRecordState).ConfigureAwait(false);
        }

        /// <summary>
        /// Walks fields depth-first; each entry in a repeat group's Values is itself a field
        /// collection and is checked the same way. A nested field with unknown properties inside
        /// the second entry of a group therefore still throws, and the walk stops at the first such
        /// field.
        /// </summary>
        private static void CheckClientMetadata(IEnumerable<IDataField> dataFields)
        {
            foreach (var dataField in dataFields)
            {
                if (dataField.ClientMeta.HasUnknownProperties)
                    throw new ClientOutDatedException();

                var repeatGroup = dataField as RepeatGroupDataField;
                if (repeatGroup?.Values != null)
                {
                    foreach (var repeatValue in repeatGroup.Values)
                        // ReSharper disable once AssignNullToNotNullAttribute
                        CheckClientMetadata(repeatValue);
                }
            }
        }

        private Task DownloadRecordFilesAsync()
        {
            var dataRecordData = dataRecord?.Data;
            // Select is lazy, and Task.WhenAll enumerates it, which starts every file download
            // concurrently. With no file entries the returned task completes at once; if any
            // download throws, the combined task faults after all downloads have finished.
            var tasks = EnsureNotNull.For(() => dataRecordData).GetDataOfSingleFilesRecursive().Select(f => DownloadAndSaveRecordFileAsync(f.FileId));
            return Task.WhenAll(tasks);
        }

        private Task<ServerDataRecordState> DownloadRecordStateAsync()
        {
            return transferManager.GetDataRecordTransferStateAsync(SmapToken.TokenId, SmapVersion, ServerRecordId);
        }

        private async Task DownloadSmapVersionAsync()
        {
            // Fetch, store and asset download run in this order, and each failure throws
            // InvalidOperationException. That exception propagates out of LoadAsync before the
            // record itself is requested.
            var smapPackageData = await transferManager.LoadSmapForTokenAndVersionAsync(SmapToken.TokenId, SmapVersion).ConfigureAwait(false);
            if (smapPackageData == null)
                throw new InvalidOperationException("smapPackage konnte nicht korrekt vom Server geladen werden");

            var smapPackage = await smapPackageRepo.WriteAsync(smapPackageData).ConfigureAwait(false);
            if (smapPackage == null)
                throw new InvalidOperationException("smapPackage vom Server konnte nicht korrekt geparsed oder geschrieben werden");

            var result = await smapPackageLoader.DownloadAssetsAsync(smapPackage).ConfigureAwait(false);
            if (!result)
                throw new InvalidOperationException();
        }

        private async Task EnsureSmapVersionIsInstalledAsync()
        {
            // The version counts as installed when the repo returns an app definition for the
            // token; otherwise it is downloaded first.
            var isInstalled = (await smapPackageRepo.GetAppDefinitionForTokenAsync(SmapToken).ConfigureAwait(false)) != null;
            if (!isInstalled) await DownloadSmapVersionAsync().ConfigureAwait(false);
        }

        private async Task DownloadAndSaveRecordFileAsync(Guid fileId)
        {
            var fileStream = await transferManager.GetDataRecordFileAsync(SmapToken.TokenId, SmapVersion, ServerRecordId, fileId).ConfigureAwait(false);
            // A missing stream faults this download and with it the whole WhenAll in
            // DownloadRecordFilesAsync.
            if (fileStream == null) throw new InvalidOperationException();

            await recordAttachmentFileService.SaveAsync(SmapToken, ServerRecordId, fileId, fileStream).ConfigureAwait(false);
        }
    }
}
