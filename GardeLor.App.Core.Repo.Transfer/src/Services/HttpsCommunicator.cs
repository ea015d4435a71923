/*
 * Sends HTTP requests to the configured backend and turns the responses into typed results or
 * exceptions. Every public path funnels into CommunicateWithServerAsync, which clones the request
 * and sends it through SendRequestToServerAsync. On a MissingStaticKeyException it performs a
 * static-key exchange and resends the clone once. SendRequestToServerAsync gets a lazily built
 * HttpClient, maps error statuses to exceptions, and on failures disposes the client and retries.
 * Three static semaphores and a static flag, shared by all instances, coordinate building,
 * renewing and re-heading the client.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Config;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Json;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Model.Runtime;


namespace GardeLor.App.Core.Repo.Transfer.Services
{
    /// <summary>
    /// Owns one HttpClient per instance, built on first use and discarded after failed sends;
    /// disposing the instance disposes that client.
    /// </summary>
    [Service(typeof(HttpsCommunicator),scope: ServiceScope.Every)]
    public class HttpsCommunicator : IDisposable
    {
        /// <summary>
        /// Held while GetHttpClientAsync reads or builds the client and while RenewHttpClientAsync
        /// disposes it, so no caller receives a client that is being torn down.
        /// </summary>
        private static readonly SemaphoreSlim clientSemaphore = new (1, 1);
        /// <summary>
        /// Makes the check and set of IsAlreadyRefreshing atomic among concurrent renewals.
        /// </summary>
        private static readonly SemaphoreSlim clientRenewSemaphore = new (1, 1);
        /// <summary>
        /// Serializes rewrites of the SecurityKey default header.
        /// </summary>
        private static readonly SemaphoreSlim configSemaphore = new (1, 1);
        /// <summary>
        /// Set when a renewal discards the client and cleared when GetHttpClientAsync next
        /// finishes; while it is set, further renewals return at once. Example: two sends fail
        /// together, the first disposes the client, the second sees the flag and skips, and the
        /// next GetHttpClientAsync builds a fresh client.
        /// </summary>
        private static bool IsAlreadyRefreshing = false;
        private readonly IRuntimeInitializer runtime;
        private readonly IAppConfiguration config;
        private readonly SmapExceptionService smapExceptionService;
        private readonly IHttpHandlerFactory httpHandlerFactory;
        private readonly ILogService logService;
        /// <summary>
        /// Null until the first GetHttpClientAsync, and null again after each renewal.
        /// </summary>
        private HttpClient httpClient;

        /// <summary>
        /// Rejects any null dependency with ArgumentNullException, so later calls need no null
        /// checks.
        /// </summary>
        public HttpsCommunicator(IRuntimeInitializer runtime, IAppConfiguration config, SmapExceptionService
            smapExceptionService, IHttpHandlerFactory httpHandlerFactory, ILogService logService)
        {
            this.runtime = runtime ?? throw new ArgumentNullException(nameof(runtime));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.smapExceptionService = smapExceptionService ??
                                        throw new ArgumentNullException(nameof(smapExceptionService));
            this.httpHandlerFactory = httpHandlerFactory ?? throw new ArgumentNullException(nameof(httpHandlerFactory));
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));
        }

        /// <summary>
        /// Builds a request without a body and disposes it once the round trip and the caller's
        /// parser have finished.
        /// </summary>
        internal async Task<TOutput> CommunicateWithServerAsync<TOutput>(HttpMethod method, Uri requestUri,
            Func<HttpResponseMessage, Task<TOutput>> parseResult)
        {
            using var requestMessage = new HttpRequestMessage(method, requestUri);

            return await CommunicateWithServerAsync(requestMessage, parseResult).ConfigureAwait(false);
        }

        /// <summary>
        /// Like the overload above, but the body is read as JSON into TOutput; a body that cannot
        /// be read yields default.
        /// </summary>
        internal async Task<TOutput> CommunicateWithServerAsync<TOutput>(HttpMethod method, Uri requestUri)
        {
            using var requestMessage = new HttpRequestMessage(method, requestUri);

            return await CommunicateWithServerAsync<TOutput>(requestMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// Exceptions from sending propagate before parseResult runs, so parseResult only sees
        /// responses that got through HandleHttpErrorsAsync.
        /// </summary>
        internal async Task<TOutput> CommunicateWithServerAsync<TOutput>(HttpRequestMessage message,
            Func<HttpResponseMessage, Task<TOutput>> parseResult)
        {
            var httpResponseMessage = await CommunicateWithServerAsync(message).ConfigureAwait(false);

            return await parseResult(httpResponseMessage).ConfigureAwait(false);
        }

        internal async Task<TOutput> CommunicateWithServerAsync<TOutput>(HttpRequestMessage message)
        {
            var httpResponseMessage = await CommunicateWithServerAsync(message).ConfigureAwait(false);

            return await ParseResultAsync<TOutput>(httpResponseMessage, logService).ConfigureAwait(false);
        }

        /// <summary>
        /// Central send: exceptions other than MissingStaticKeyException propagate unchanged, while
        /// that one triggers a key exchange followed by exactly one resend.
        /// </summary>
        internal async Task<HttpResponseMessage> CommunicateWithServerAsync(HttpRequestMessage message)
        {
            // The clone is made before the first send because a request that HttpClient has sent
            // cannot be sent again; it is used only for the resend after a key exchange.
            var messageClone = await message.CloneAsync().ConfigureAwait(false);
            try
            {
                // If the key exchange itself throws, that exception leaves this method and the
                // original request is not resent.
                return await SendRequestToServerAsync(message).ConfigureAwait(false);
            }
            catch (MissingStaticKeyException)
            {
                //Neues StaticKey besorgen
                string newStaticKey = await runtime.ResetStaticKeyAsync().ConfigureAwait(false);

                //StaticKeyExchange objekt erzeugen
                var staticCommunicationKeyExchange = new StaticCommunicationKeyExchange{StaticKey = newStaticKey};

                //Neues StaticKey an server schicken (Dynamic Key erhalten)
                var dynamicCommunicationKeyExchange = await
                    SendJsonAsync<StaticCommunicationKeyExchange, DynamicCommunicationKeyExchange>(HttpMethod.Put,
                        BackendRoutes.GetSetStaticKeyRoute(),
                        staticCommunicationKeyExchange).ConfigureAwait(false);

                //Dynamic Key in der RDB speichern
                runtime.SetDynamicKey(dynamicCommunicationKeyExchange);
            }

            //Bisherige Anfrage nochmals an den Server schicken
            return await SendRequestToServerAsync(messageClone).ConfigureAwait(false);
        }

        /// <summary>
        /// Downloads an asset as a stream; since sends use ResponseContentRead, the body is already
        /// buffered when the stream is taken.
        /// </summary>
        internal async Task<Stream> LoadAssetFromServerAsync(Uri assetUri)
        {
            using var requestMessage = new HttpRequestMessage(HttpMethod.Get, assetUri);

            async Task<Stream> GetStreamContentAsync(HttpResponseMessage httpResponseMessage)
            {
                try
                {
                    return await httpResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // A failure reading the body is logged and becomes a null stream, so callers
                    // must check for null.
                    logService.Error(e);
                    return null;
                }
            }

            return await CommunicateWithServerAsync(requestMessage, GetStreamContentAsync).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends data as JSON and parses the JSON reply; parse failures give default instead of an
        /// exception.
        /// </summary>
        internal async Task<TOutput> SendJsonAsync<TInput, TOutput>(HttpMethod method, Uri requestUri, TInput data)
        {
            var httpResponseMessage = await SendJsonAsync(method, requestUri, data).ConfigureAwait(false);

            return await ParseResultAsync<TOutput>(httpResponseMessage, logService).ConfigureAwait(false);
        }


        internal async Task<HttpResponseMessage> SendJsonAsync<TInput>(HttpMethod method, Uri requestUri, TInput data)
        {
            // Only POST and PUT carry a body here; any other method throws ArgumentException
            // before anything is sent.
            if (method != HttpMethod.Post && method != HttpMethod.Put)
                throw new ArgumentException($"Method '{method}' not allowed to send Data", nameof(method));


            // The message is disposed after the call; retries and the key-exchange resend work on
            // clones made from it.
            using var message = new HttpRequestMessage(method, requestUri)
            {
                Content = new StringContent(CustomJsonConverter.SaveToJson(data, true), Encoding.UTF8,
                    "application/json")
            };

            return await CommunicateWithServerAsync(message).ConfigureAwait(false);
        }

        /// <summary>
        /// retryCnt counts resends: sends happen with 0, 1, 2 and 3, so at most four attempts, each
        /// on a clone of the previous message, before the failure surfaces as
        /// SmapConnectionException.
        /// </summary>
        private async Task<HttpResponseMessage> SendRequestToServerAsync(
            HttpRequestMessage message,
            int retryCnt = 0)
        {
            // Cloned up front so a retry has an unsent copy, because SendAsync consumes the
            // message passed to it.
            var messageClone = await message.CloneAsync().ConfigureAwait(false);
            try
            {
                var client = await GetHttpClientAsync().ConfigureAwait(false);
                var httpResponseMessage =
                    await client.SendAsync(message, HttpCompletionOption.ResponseContentRead)
                        .ConfigureAwait(false);

                // Throws for non-success statuses; those exceptions then go through the catch
                // blocks below.
                await HandleHttpErrorsAsync(httpResponseMessage).ConfigureAwait(false);
                return httpResponseMessage;
            }
            catch (BaseJalrefenException)
            {
                // Exceptions of this base type are rethrown as they are, without renewing the
                // client or retrying.
                throw;
            }
            catch (TaskCanceledException taskCanceledException)
            {
                // When the exception's token reports cancellation the send is not retried but
                // converted straight to SmapConnectionException; otherwise it falls through to
                // renewal and retry.
                if (taskCanceledException.CancellationToken.IsCancellationRequested)
                {
                    throw new SmapConnectionException("Bitte Internetverbindung prüfen.", taskCanceledException);
                }

                // Discards the client so the retry gets a freshly built one from
                // GetHttpClientAsync.
                await RenewHttpClientAsync().ConfigureAwait(false);

                // This retry passes retryCnt on, so timeouts count towards the same limit.
                if (retryCnt < 3)
                {
                    return await SendRequestToServerAsync(messageClone, retryCnt: retryCnt + 1)
                        .ConfigureAwait(false);
                }

                throw new SmapConnectionException("Bitte Internetverbindung prüfen.", taskCanceledException);
            }
            catch (Exception e)
            {
                // retry 
                await RenewHttpClientAsync().ConfigureAwait(false);
                // Any other exception gets the same renew-and-retry handling with the same limit
                // of three retries.
                if (retryCnt < 3)
                {
                    return await SendRequestToServerAsync(messageClone, retryCnt: retryCnt + 1)
                        .ConfigureAwait(false);
                }

                // The last exception is kept as the inner exception.
                throw new SmapConnectionException("Bitte Internetverbindung prüfen.", e);
            }
        }

        private async Task HandleHttpErrorsAsync(HttpResponseMessage httpResponseMessage)
        {
            // IsSuccessStatusCode covers 200 to 299; those responses pass unchanged.
            if (httpResponseMessage.IsSuccessStatusCode)
                return;

            // A 500 response becomes SmapServerException carrying the body text; other failures,
            // for example 404, go to smapExceptionService to be turned into an exception.
            if (httpResponseMessage.StatusCode == HttpStatusCode.InternalServerError)
                throw new SmapServerException(await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false), null);

            await smapExceptionService.CreateAndThrowAsync(httpResponseMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// Static, so the log service comes in as a parameter; any read or deserialization failure
        /// is logged and default(TOutput) returned, which is null for reference types and zero for
        /// numbers.
        /// </summary>
        private static async Task<TOutput> ParseResultAsync<TOutput>(
            HttpResponseMessage httpResponseMessage,
            ILogService logService)
        {
            try
            {
                // The stream, reader and JSON reader are disposed in reverse order when the block
                // is left.
                using var stream = await httpResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
                using var reader = new StreamReader(stream);
                using var jsonReader = new JsonTextReader(reader);

                return CustomJsonConverter.ReadFromJson<TOutput>(jsonReader);
            }
            catch (JsonException e)
            {
                logService.Error(e);
                return default;
            }
            catch (Exception e)
            {
                logService.Error(e);
                return default;
            }
        }


        /// <summary>
        /// Returns the instance's client, building it on first use; an existing client still has
        /// its SecurityKey header refreshed on every call, so a key obtained later is picked up.
        /// </summary>
        private async Task<HttpClient> GetHttpClientAsync()
        {
            await clientSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                if (httpClient != null)
                {
                    await UpdateOrSetSecurityIdAsync().ConfigureAwait(false);
                    return httpClient;
                }

                var handler = httpHandlerFactory.GetConfiguredHttpClientHandler();
                // The base address comes from configuration, so relative request URIs resolve
                // against the backend endpoint.
                httpClient = new HttpClient(handler)
                {
                    BaseAddress = new Uri(config.BackendApiEndpoint),
                };

                var guid = await runtime.GetOrCreateRuntimeIdAsync().ConfigureAwait(false);
                // A new client starts with empty default headers, so InstanceId is added again
                // after each renewal.
                httpClient.DefaultRequestHeaders.Add("InstanceId", guid.ToString());

                await UpdateOrSetSecurityIdAsync().ConfigureAwait(false);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                return httpClient;
            }
            finally
            {
                clientSemaphore.Release();
                // Clearing the flag after any client fetch re-enables renewal once a caller has
                // moved on with the current or a new client.
                IsAlreadyRefreshing = false;
            }
        }

        /// <summary>
        /// Disposes the current client so the next GetHttpClientAsync builds a new one; if a
        /// renewal already happened and no client has been fetched since, it does nothing.
        /// </summary>
        private async Task RenewHttpClientAsync()
        {
            try
            {
                await clientRenewSemaphore.WaitAsync().ConfigureAwait(false);
                if (IsAlreadyRefreshing)
                    return;

                // Taken while clientRenewSemaphore is still held and kept past the finally, so no
                // caller can get the client between setting the flag and disposing it.
                await clientSemaphore.WaitAsync().ConfigureAwait(false);
                IsAlreadyRefreshing = true;
            }
            finally
            {
                clientRenewSemaphore.Release();
            }

            try
            {
                // Cancelling pending requests ends other in-flight sends on this client before it
                // is disposed.
                httpClient?.CancelPendingRequests();
                httpClient?.Dispose();
                httpClient = null;
            }
            finally
            {
                clientSemaphore.Release();
            }
        }

        /// <summary>
        /// Runs inside GetHttpClientAsync while clientSemaphore is held; with no client or no
        /// security key it does nothing, leaving any previous header in place.
        /// </summary>
        private async Task UpdateOrSetSecurityIdAsync()
        {
            await configSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (httpClient == null)
                    return;

                var securityKey = await runtime.GetSecurityKeyAsync().ConfigureAwait(false);

                if (securityKey == null)
                    return;

                if (httpClient.DefaultRequestHeaders.Contains("SecurityKey"))
                    httpClient.DefaultRequestHeaders.Remove("SecurityKey");

                httpClient.DefaultRequestHeaders.Add("SecurityKey", securityKey);
            }
            finally
            {
                configSemaphore.Release();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only explicit disposal releases the client; with disposing false nothing is touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            httpClient?.Dispose();
        }
    }
}
