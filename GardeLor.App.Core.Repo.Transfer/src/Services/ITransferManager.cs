/*
 * Declares the asynchronous backend operations: a hello ping, store-page lookups, user and device
 * registration, token install and uninstall, content loading, and data-record create, update,
 * load, state, commit and delete. It also covers file and PDF transfer, task assignment and
 * subscriptions. Tokens are addressed by Guid. Data records are addressed by token Guid,
 * VersionInfo and record Guid together, except the two listing calls, which take only the token.
 * Token content comes back as a JObject, and assets and files come back as Streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Model.Parameter;
using GardeLor.App.Core.Model.Subscription;

namespace GardeLor.App.Core.Repo.Transfer.Services;

public interface ITransferManager
{
    Task<HelloPing> HelloPingAsync(RuntimeInstance runtimeInstance);

    Task<StorePageResult> GetStorePageInformationAsync(Uri storeUri);

    Task StartRegisterUserAsync(string email);

    Task UnRegisterDeviceAsync(Guid userId);

    Task<List<TokenDescriptor>> GetTokensForUserId(Guid userId);

    Task<List<DemoTokenDescriptor>> GetDemoTokens();

    Task RegisterTokenAsync(Guid tokenId, string securityId);

    Task UninstallTokenAsync(Guid tokenId);

    Task<StorePageResult> GetInstallInformationAsync(Guid tokenId, string securityId);

    Task<JObject> LoadSmapForTokenAsync(Guid tokenId);

    Task<JObject> LoadSmapForTokenAndVersionAsync(Guid tokenId, VersionInfo version);

    Task<Stream> LoadAssetAsync(Guid tokenId, Guid assetId);

    /// <summary>
    /// Unlike the other asset loaders, this takes a complete Uri instead of token and asset ids.
    /// </summary>
    Task<Stream> LoadCustomAssetAsync(Uri assetUri);

    Task<Stream> LoadDemoAssetAsync(Guid tokenId, Guid assetId, string securityId);

    Task<List<ServerDataRecordState>> GetDataRecordsForTokenIdAsync(Guid tokenId);

    Task<IEnumerable<TaskRecipient>> GetTaskRecipientsForTokenIdAsync(Guid tokenId);

    Task<ServerDataRecordState> CreateRecordAsync(ServerDataRecord record, Guid tokenId, VersionInfo version);

    Task<Stream> GetDataRecordFileAsync(Guid tokenId, VersionInfo version, Guid recordId, Guid fileId);

    Task SendDataRecordFileAsync(Guid tokenId, VersionInfo version, Guid recordId, Guid fileId, Stream fileStream);

    /// <summary>
    /// Retrieves the state of the transfer operations of a given record.
    /// </summary>
    /// <param name="tokenId">The tokenId of the record, whose state shall be retrieved.</param>
    /// <param name="version">The version of the record, whose state shall be retrieved.</param>
    /// <param name="recordId">The record id of the record, whose state shall be retrieved.</param>
    /// <returns>
    /// A <see cref="Task"/> of <see cref="ServerDataRecordState"/> thats yielded when finished, and containing information
    /// about the transfer status of a record.
    /// </returns>
    Task<ServerDataRecordState> GetDataRecordTransferStateAsync(
        Guid        tokenId,
        VersionInfo version,
        Guid        recordId
    );

    /// <summary>
    /// Takes the record body together with the token, version and record id that address it, unlike
    /// CreateRecordAsync, which has no record id.
    /// </summary>
    Task<ServerDataRecordState> UpdateRecordAsync(
        ServerDataRecord record,
        Guid             tokenId,
        VersionInfo      version,
        Guid             recordId
    );

    Task<ServerDataRecord> LoadRecordAsync(Guid tokenId, VersionInfo version, Guid recordId);

    Task<DataRecordPdf> GetPdfReportAsync(Guid tokenId, VersionInfo version, Guid recordId);

    Task<ServerDataRecordState> CommitDataRecordAsync(
        Guid tokenId, VersionInfo version, Guid recordId, DataRecordCommitRequest commitRequest
    );

    Task DeleteRecordAsync(Guid tokenId, VersionInfo version, Guid recordId);

    /// <summary>
    /// The three task-assignment calls identify the record by an ISmapRelease plus a server record
    /// Guid instead of a token and version, and each carries a revision number.
    /// </summary>
    Task<ServerDataRecordState> AssociateTaskToRuntimeAsync(ISmapRelease smapRelease, Guid serverRecordId, int revision);

    Task<ServerDataRecordState> DisassociateTaskFromRuntimeAsync(ISmapRelease smapRelease, Guid serverRecordId, int revision);

    /// <summary>
    /// Adds the target user's email to the release, record and revision arguments of the two
    /// runtime calls above.
    /// </summary>
    Task<ServerDataRecordState> AssignTaskToUserAsync(ISmapRelease smapRelease, Guid serverRecordId, int revision, string userEmail);

    /// <summary>
    /// Subscriptions are keyed by user Guid, while RegisterUserAsync below takes only the purchase
    /// item.
    /// </summary>
    Task<SubscriptionInformation> CreateSubscriptionAsync(Guid userId, IPurchaseItem purchasing);

    Task<SubscriptionInformation> GetSubscriptionInformationAsync(Guid userId);

    Task RegisterUserAsync(IPurchaseItem purchaseItem);
}
