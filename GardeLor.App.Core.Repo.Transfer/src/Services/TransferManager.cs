/*
 * Wraps the backend's REST endpoints for tokens, smap documents, data records and their files,
 * subscriptions, user and device registration, and task assignment behind one service. Each public
 * method checks its reference arguments, builds a URI with BackendRoutes (or takes one from the
 * caller), and passes the request to the shared HttpsCommunicator, which sends it and either
 * deserializes, streams or hands the response to a callback. Apart from that communicator the
 * class keeps no state. Some methods turn a null response into an exception. List-returning
 * methods either substitute an empty collection or pass null through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Parameter;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Model.Subscription;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Transfer.Config;
using AssignTaskRequest = GardeLor.App.Core.Repo.Transfer.Model.AssignTaskRequest;
using GardeLor.App.Core.Repo.Transfer.Model;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Repo.Transfer.Services
{
    /// <summary>
    /// Registered as a singleton, so every consumer shares this instance and, through it, the
    /// single HttpsCommunicator.
    /// </summary>
    [Service(typeof(ITransferManager), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class TransferManager : ITransferManager
    {
        /// <summary>
        /// Carries all network traffic for the class; no method here opens its own HttpClient.
        /// </summary>
        private readonly HttpsCommunicator httpsCommunicator;

        public TransferManager(HttpsCommunicator httpsCommunicator)
        {
            // Rejecting null here is what lets every method below use the field without a check.
            if (httpsCommunicator == null) throw new ArgumentNullException(nameof(httpsCommunicator));

            this.httpsCommunicator = httpsCommunicator;
        }

        public async Task UninstallTokenAsync(Guid tokenId)
        {
            // The token route is also used with GET in LoadSmapForTokenAsync, so the HTTP verb
            // alone decides whether the token is read or removed. The using declaration disposes
            // the request once the awaited call finishes.
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, BackendRoutes.GetTokenRoute(tokenId));

            await httpsCommunicator.CommunicateWithServerAsync(httpRequestMessage).ConfigureAwait(false);
        }

        public async Task<StorePageResult> GetStorePageInformationAsync(Uri storeUri)
        {
            if (storeUri == null) throw new ArgumentNullException(nameof(storeUri));

            // storeUri is used as given, not built from BackendRoutes, so the caller decides which
            // server is contacted.
            var result = await httpsCommunicator.CommunicateWithServerAsync<StorePageResult>(HttpMethod.Get, storeUri)
                                                .ConfigureAwait(false);
            // A null deserialization result is turned into StorePageResultException, so callers
            // get either a page result or an exception.
            return result ?? throw new StorePageResultException("StorePageResult must not be null.");
        }

        public async Task<StorePageResult> GetInstallInformationAsync(Guid tokenId, string securityId)
        {
            // tokenId is a Guid and cannot be null, so only securityId is checked; an empty string
            // still passes.
            if (securityId == null) throw new ArgumentNullException(nameof(securityId));

            var result = await httpsCommunicator.CommunicateWithServerAsync<StorePageResult>(HttpMethod.Get, BackendRoutes.GetTokenPreviewRoute(tokenId, securityId))
                                                .ConfigureAwait(false);
            return result ?? throw new StorePageResultException("StorePageResult must not be null.");
        }

        public async Task UnRegisterDeviceAsync(Guid userId)
        {
            // No response body is read; success or failure is left entirely to the communicator.
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, BackendRoutes.GetUnRegisterDeviceRoute(userId));

            await httpsCommunicator.CommunicateWithServerAsync(httpRequestMessage).ConfigureAwait(false);
        }

        public async Task<ServerDataRecordState> CreateRecordAsync(ServerDataRecord record, Guid tokenId, VersionInfo version)
        {
            if (record == null) throw new ArgumentNullException(nameof(record));
            if (version == null) throw new ArgumentNullException(nameof(version));

            var result = await httpsCommunicator.SendJsonAsync<ServerDataRecord, ServerDataRecordState>(HttpMethod.Post
                                                                                                       , BackendRoutes.GetCreateRecordRoute(tokenId, version)
                                                                                                       , record).ConfigureAwait(false);

            // Converting a null result into an exception guarantees callers a non-null state
            // object.
            return result ?? throw new InvalidOperationException("CreateRecordAsync must return a valid ServerDataRecordState instance or an exception");
        }

        /// <summary>
        /// This method is not async, so the ArgumentNullException is thrown at call time rather
        /// than stored in the returned task. The task is returned unawaited, so a null record from
        /// the server reaches the caller, unlike UpdateRecordAsync.
        /// </summary>
        public Task<ServerDataRecord> LoadRecordAsync(Guid tokenId, VersionInfo version, Guid recordId)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            var uri = BackendRoutes.GetTokenRecordRoute(tokenId, version, recordId);
            return httpsCommunicator.CommunicateWithServerAsync<ServerDataRecord>(HttpMethod.Get, uri);
        }

        public async Task<ServerDataRecordState> UpdateRecordAsync(ServerDataRecord record, Guid tokenId, VersionInfo version, Guid recordId)
        {
            if (record == null) throw new ArgumentNullException(nameof(record));
            if (version == null) throw new ArgumentNullException(nameof(version));

            // Load, update and delete share this record route and differ only by verb (GET, PUT,
            // DELETE).
            var uri = BackendRoutes.GetTokenRecordRoute(tokenId, version, recordId);
            var result = await httpsCommunicator.SendJsonAsync<ServerDataRecord, ServerDataRecordState>(HttpMethod.Put, uri, record).ConfigureAwait(false);
            return result ?? throw new InvalidOperationException("UpdateRecordAsync must return a valid ServerDataRecordState instance or an exception");
        }

        public async Task DeleteRecordAsync(Guid tokenId, VersionInfo version, Guid recordId)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            // Same record route as LoadRecordAsync and UpdateRecordAsync, here with DELETE.
            var uri = BackendRoutes.GetTokenRecordRoute(tokenId, version, recordId);

            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            await httpsCommunicator.CommunicateWithServerAsync(httpRequestMessage).ConfigureAwait(false);
        }

        public Task<SubscriptionInformation> CreateSubscriptionAsync(Guid userId, IPurchaseItem purchasing)
        {
            if (purchasing == null) throw new ArgumentNullException(nameof(purchasing));

            // The subscription route serves both creation (POST here) and lookup (GET in
            // GetSubscriptionInformationAsync).
            var uri = BackendRoutes.GetSubscriptionRoute(userId);
            return httpsCommunicator.SendJsonAsync<IPurchaseItem, SubscriptionInformation>(HttpMethod.Post
                                                                                         , uri
                                                                                         , purchasing);
        }

        public Task<SubscriptionInformation> GetSubscriptionInformationAsync(Guid userId)
        {
            var uri = BackendRoutes.GetSubscriptionRoute(userId);
            return httpsCommunicator.CommunicateWithServerAsync<SubscriptionInformation>(HttpMethod.Get, uri);
        }

        public Task RegisterUserAsync(IPurchaseItem purchaseItem)
        {
            if (purchaseItem == null) throw new ArgumentNullException(nameof(purchaseItem));

            // Uses the SendJsonAsync overload without a response type, so nothing from the reply
            // body is returned.
            return httpsCommunicator.SendJsonAsync<IPurchaseItem>(HttpMethod.Post, BackendRoutes.GetRestoreRegisterUserRoute(), purchaseItem);
        }

        public async Task<IEnumerable<TaskRecipient>> GetTaskRecipientsForTokenIdAsync(Guid tokenId)
        {
            using var message = new HttpRequestMessage(HttpMethod.Get, BackendRoutes.GetTokenTaskRecipientsRoute(tokenId));
            var response = await httpsCommunicator.CommunicateWithServerAsync<TasksRecipientsModel>(message).ConfigureAwait(false);
            // Both a null response and a null Users list become an empty sequence, so callers can
            // enumerate without a null check.
            return response?.Users ?? Enumerable.Empty<TaskRecipient>();
        }

        public async Task<List<ServerDataRecordState>> GetDataRecordsForTokenIdAsync(Guid tokenId)
        {
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, BackendRoutes.GetDataRoute(tokenId));
            var response = await httpsCommunicator.CommunicateWithServerAsync<RecordListResponse>(httpRequestMessage)
                .ConfigureAwait(false);

            // A new empty list stands in for a missing response or record list, so the result is
            // never null.
            return response?.Records ?? new List<ServerDataRecordState>();
        }

        public async Task SendDataRecordFileAsync(Guid tokenId, VersionInfo version, Guid recordId, Guid fileId, Stream fileStream)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));
            if (fileStream == null) throw new ArgumentNullException(nameof(fileStream));

            // The same files route is read back with GET in GetDataRecordFileAsync.
            var uri = BackendRoutes.GetTokenDataFilesRoute(tokenId, version, recordId, fileId);

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, uri))
            {
                // The stream is sent as raw bytes. Disposing the request at the end of the using
                // block also disposes this StreamContent and with it fileStream.
                httpRequestMessage.Content = new StreamContent(fileStream);
                httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                await httpsCommunicator.CommunicateWithServerAsync(httpRequestMessage).ConfigureAwait(false);
            }
        }

        public Task<Stream> GetDataRecordFileAsync(Guid tokenId, VersionInfo version, Guid recordId, Guid fileId)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            var assetUri = BackendRoutes.GetTokenDataFilesRoute(tokenId, version, recordId, fileId);
            // The stream comes straight from LoadAssetFromServerAsync; the caller takes it over.
            return httpsCommunicator.LoadAssetFromServerAsync(assetUri);
        }

        public Task RegisterTokenAsync(Guid tokenId, string securityId)
        {
            if (securityId == null) throw new ArgumentNullException(nameof(securityId));

            // Token and security id travel in a JSON body here, whereas GetInstallInformationAsync
            // puts them in the route.
            return httpsCommunicator.SendJsonAsync(HttpMethod.Post
                                                  , BackendRoutes.GetRegisterTokenRoute()
                                                  , new RegisterTokenData(tokenId, securityId));
        }

        public Task StartRegisterUserAsync(string email)
        {
            // Only null is rejected; the email's format is not checked before it is sent.
            if (email == null) throw new ArgumentNullException(nameof(email));

            return httpsCommunicator.SendJsonAsync(HttpMethod.Post
                , BackendRoutes.GetStartRegisterUserRoute()
                , new RegisterUserData(email));
        }

        public async Task<List<TokenDescriptor>> GetTokensForUserId(Guid userId)
        {
            var result = await httpsCommunicator
                            .CommunicateWithServerAsync<TokenListResponse<TokenDescriptor>>(HttpMethod.Get, BackendRoutes.GetRuntimeUserTokensRoute(userId))
                                .ConfigureAwait(false);
            // Unlike GetDataRecordsForTokenIdAsync, a null response yields null here rather than
            // an empty list, so callers must check.
            return result?.Tokens;
        }

        public async Task<List<DemoTokenDescriptor>> GetDemoTokens()
        {
            var result = await httpsCommunicator
                            .CommunicateWithServerAsync<TokenListResponse<DemoTokenDescriptor>>(HttpMethod.Get, BackendRoutes.GetDemoTokenRoute())
                            .ConfigureAwait(false);
            // Same null pass-through as GetTokensForUserId.
            return result?.Tokens;
        }

        public Task<JObject> LoadSmapForTokenAsync(Guid tokenId)
        {
            var uri = BackendRoutes.GetTokenRoute(tokenId);
            // ParseResultAsJObjectAsync is given as the response handler, so the body is loaded as
            // an untyped JObject rather than a model class.
            return httpsCommunicator.CommunicateWithServerAsync(HttpMethod.Get, uri, ParseResultAsJObjectAsync);
        }

        public Task<JObject> LoadSmapForTokenAndVersionAsync(Guid tokenId, VersionInfo version)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            // Same parsing as LoadSmapForTokenAsync, but the route pins a specific version instead
            // of the token's default.
            var uri = BackendRoutes.GetTokenAndVersionRoute(tokenId, version);
            return httpsCommunicator.CommunicateWithServerAsync(HttpMethod.Get, uri, ParseResultAsJObjectAsync);
        }

        public Task<Stream> LoadAssetAsync(Guid tokenId, Guid assetId)
        {
            // Builds the asset route from the token and asset ids only. LoadDemoAssetAsync also
            // needs a securityId.
            var uri = BackendRoutes.GetTokenAssetRoute(tokenId, assetId);
            return httpsCommunicator.LoadAssetFromServerAsync(uri);
        }

        public Task<Stream> LoadDemoAssetAsync(Guid tokenId, Guid assetId, string securityId)
        {
            if (securityId == null) throw new ArgumentNullException(nameof(securityId));

            // Demo assets use their own route that includes securityId, so the null check protects
            // the route build.
            var uri = BackendRoutes.GetDemoTokenAssetRoute(tokenId, assetId, securityId);
            return httpsCommunicator.LoadAssetFromServerAsync(uri);
        }

        public Task<HelloPing> HelloPingAsync(RuntimeInstance runtimeInstance)
        {
            if (runtimeInstance == null) throw new ArgumentNullException(nameof(runtimeInstance));

            // PUT sends the whole RuntimeInstance as JSON and deserializes the reply as HelloPing.
            return httpsCommunicator.SendJsonAsync<RuntimeInstance, HelloPing>(HttpMethod.Put
                                                                              , BackendRoutes.GetHelloPingRoute()
                                                                              , runtimeInstance);
        }

        public Task<ServerDataRecordState> CommitDataRecordAsync(Guid tokenId, VersionInfo version, Guid recordId, DataRecordCommitRequest commitRequest)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));
            if (commitRequest == null) throw new ArgumentNullException(nameof(commitRequest));

            // Commit has its own route, separate from the record and record-state routes, and
            // returns the resulting server state.
            var uri = BackendRoutes.GetTokenCommitDataRoute(tokenId, version, recordId);
            return httpsCommunicator.SendJsonAsync<DataRecordCommitRequest, ServerDataRecordState>(HttpMethod.Post, uri, commitRequest);
        }

        public async Task<ServerDataRecordState> AssignTaskToUserAsync(ISmapRelease smapRelease, Guid serverRecordId, int revision, string userEmail)
        {
            if (smapRelease == null) throw new ArgumentNullException(nameof(smapRelease));
            if (userEmail == null) throw new ArgumentNullException(nameof(userEmail));

            // The version is taken from smapRelease through EnsureNotNull.ForArgumentMember before
            // it is used to build the route.
            var version = EnsureNotNull.ForArgumentMember(() => smapRelease.Version);
            // This record-state route is shared by AssignTaskToUserAsync,
            // AssociateTaskToRuntimeAsync, DisassociateTaskFromRuntimeAsync and
            // GetDataRecordTransferStateAsync. Only the request body type tells the server which
            // change is meant.
            var uri = BackendRoutes.GetTokenRecordStateRoute(smapRelease.TokenId, version, serverRecordId);
            // revision goes in the body with the email, so the server receives the revision the
            // caller's change is based on.
            var result = await httpsCommunicator.SendJsonAsync<AssignTaskRequest.AssignTaskToUserRequest, ServerDataRecordState>(HttpMethod.Put
                                                                                                                         , uri
                                                                                                                         , new AssignTaskRequest.AssignTaskToUserRequest(revision, userEmail)).ConfigureAwait(false);

            return result ?? throw new InvalidOperationException("AssignTaskToUserAsync must return a valid ServerDataRecordState instance or an exception");
        }

        public async Task<ServerDataRecordState> AssociateTaskToRuntimeAsync(ISmapRelease smapRelease, Guid serverRecordId, int revision)
        {
            if (smapRelease == null) throw new ArgumentNullException(nameof(smapRelease));

            var version = EnsureNotNull.ForArgumentMember(() => smapRelease.Version);
            var uri = BackendRoutes.GetTokenRecordStateRoute(smapRelease.TokenId, version, serverRecordId);
            // Same PUT route as AssignTaskToUserAsync; the body carries only the revision.
            var result = await httpsCommunicator.SendJsonAsync<AssignTaskRequest.AssociateRuntimeRequest, ServerDataRecordState>(HttpMethod.Put
                                                                                                                         , uri
                                                                                                                         , new AssignTaskRequest.AssociateRuntimeRequest(revision)).ConfigureAwait(false);

            return result ?? throw new InvalidOperationException("AssociateTaskToRuntimeAsync must return a valid ServerDataRecordState instance or an exception");
        }

        public Task<ServerDataRecordState> DisassociateTaskFromRuntimeAsync(ISmapRelease smapRelease, Guid serverRecordId, int revision)
        {
            if (smapRelease == null) throw new ArgumentNullException(nameof(smapRelease));

            var version = EnsureNotNull.ForArgumentMember(() => smapRelease.Version);
            var uri = BackendRoutes.GetTokenRecordStateRoute(smapRelease.TokenId, version, serverRecordId);
            // Returned without await, so a null state from the server reaches the caller instead
            // of raising InvalidOperationException as in the two methods above.
            return httpsCommunicator.SendJsonAsync<AssignTaskRequest.DisassociateRuntimeRequest, ServerDataRecordState>(HttpMethod.Put, uri, new AssignTaskRequest.DisassociateRuntimeRequest(revision));
        }

        public async Task<ServerDataRecordState> GetDataRecordTransferStateAsync(Guid tokenId, VersionInfo version, Guid recordId)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            var uri = BackendRoutes.GetTokenRecordStateRoute(tokenId, version, recordId);
            // GET on the record-state route that the task methods above change with PUT.
            var result = await httpsCommunicator.CommunicateWithServerAsync<ServerDataRecordState>(HttpMethod.Get, uri).ConfigureAwait(false);
            return result ?? throw new InvalidOperationException("GetDataRecordTransferStateAsync must return a valid ServerDataRecordState instance or an exception");
        }

        public async Task<DataRecordPdf> GetPdfReportAsync(Guid tokenId, VersionInfo version, Guid recordId)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            var uri = BackendRoutes.GetTokenDataExportRoute(tokenId, version, recordId);
            using var message = new HttpRequestMessage(HttpMethod.Get, uri);
            // Inside the callback, message is the HTTP response, which shadows the outer request
            // name.
            return await httpsCommunicator.CommunicateWithServerAsync(message, async message =>
            {
                // The quotes around the Content-Disposition file name are trimmed, and a missing
                // header gives null here.
                var fileName = message.Content.Headers.ContentDisposition?.FileName?.Trim('"');
                // The pattern removes a trailing ".pd" followed by any number of "f", so "Report
                // 2.pdf" becomes "Report 2", and "x.pd" becomes "x".
                fileName = Regex.Replace(fileName ?? "", @"\.pdf*$", "");
                // Every non-word character becomes "_" and ".pdf" is appended, so "Report 2" gives
                // "Report_2.pdf". A missing file name gives just ".pdf".
                fileName = Regex.Replace(fileName ?? "", @"\W", "_") + ".pdf";

                // The response stream is passed unread into DataRecordPdf, and reading it is left
                // to whoever consumes the result.
                var streamValue = await message.Content.ReadAsStreamAsync().ConfigureAwait(false);
                return new DataRecordPdf(fileName, streamValue);
            }).ConfigureAwait(false);
        }

        public Task<Stream> LoadCustomAssetAsync(Uri assetUri)
        {
            if (assetUri == null) throw new ArgumentNullException(nameof(assetUri));

            // Any absolute URI is accepted; no BackendRoutes route is involved.
            return httpsCommunicator.LoadAssetFromServerAsync(assetUri);
        }

        // private

        private static async Task<JObject> ParseResultAsJObjectAsync(HttpResponseMessage httpResponseMessage)
        {
            using Stream stream = await httpResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
            using StreamReader reader = new StreamReader(stream);
            using JsonTextReader json = new JsonTextReader(reader) { DateParseHandling = DateParseHandling.None };

            // DateParseHandling.None keeps date-like strings as plain string values instead of
            // converting them to DateTime, so the JObject holds the server's text unchanged. The
            // using declarations dispose the reader chain and the stream once loading completes.
            return await JObject.LoadAsync(json).ConfigureAwait(false);
        }
    }
}
