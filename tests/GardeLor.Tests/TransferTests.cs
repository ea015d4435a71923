/*
 * Tests TransferManager end to end through HttpsCommunicator by putting a scripted in-memory
 * handler under its HTTP client. Backend plays the server: it enforces the security header on
 * every route except key registration, records each call, and passes authorized requests to the
 * per-test Answer delegate. Runtime holds the client-side key state, Handlers injects Backend, and
 * Create wires them together with a silent log. Backend knows no static key until a registration
 * arrives, so each manager's first request is refused. Both tests therefore see a refused call,
 * one key exchange and one replay before Answer decides the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Shared.Contract.Impl;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Logging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// TransferManager over HttpsCommunicator against a handler that answers as the backend does: every
    /// route but Runtime/RegisterStatic needs SecurityKey = sha384hex(DynamicKey + StaticKey), else 401
    /// with code 10207; RegisterStatic takes {StaticKey} and hands out {DynamicKey}.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// Fixed so the expected route can be rebuilt in the assertion, where it is written in the
        /// N format: 32 hex digits without hyphens.
        /// </summary>
        private static readonly Guid TokenId = Guid.Parse("5d2f7a1e-8c3b-4e6f-9a0d-1b2c3d4e5f60");

        private class Backend : HttpMessageHandler
        {
            /// <summary>
            /// Both stay null until the first RegisterStatic; a null staticKey is what makes every
            /// earlier request fail authorization.
            /// </summary>
            private string staticKey;
            private string dynamicKey;
            /// <summary>
            /// Decides the reply only for requests that passed the key check; tests set it to
            /// script either success or a server error.
            /// </summary>
            public Func<HttpRequestMessage, HttpResponseMessage> Answer { get; set; }
            /// <summary>
            /// Each entry is the method plus the path from its Runtime segment on, e.g. "PUT
            /// Runtime/RegisterStatic"; tests compare the whole sequence or its count.
            /// </summary>
            public List<string> Calls { get; } = new List<string>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var path = request.RequestUri.AbsolutePath;
                // Drops any base address in front of Runtime, so the recorded text does not depend
                // on the configured server address.
                Calls.Add($"{request.Method} {path.Substring(path.IndexOf("Runtime", StringComparison.Ordinal))}");
                if (path.EndsWith("/Runtime/RegisterStatic"))
                {
                    staticKey = (string)JObject.Parse(await request.Content.ReadAsStringAsync())["StaticKey"];
                    // Each registration creates a new dynamic key, so a security key derived from
                    // an earlier exchange no longer matches.
                    dynamicKey = Guid.NewGuid().ToString("N");
                    return Json(HttpStatusCode.OK, new JObject { ["DynamicKey"] = dynamicKey }.ToString());
                }

                // Lowercase hex of SHA-384 over the dynamic key followed by the static key, 96
                // characters long. Before any registration, expected is null, so the request is
                // refused whatever header it carries.
                var expected = staticKey == null ? null
                    : Convert.ToHexString(SHA384.HashData(Encoding.UTF8.GetBytes(dynamicKey + staticKey))).ToLowerInvariant();
                // A missing header and a wrong value both end in the same 401.
                if (!request.Headers.TryGetValues("SecurityKey", out var sent) || sent.Single() != expected)
                {
                    return Json(HttpStatusCode.Unauthorized, "{\"Code\":10207,\"Text\":\"Missing static key\",\"Data\":null}");
                }

                return Answer(request);
            }
        }

        private static HttpResponseMessage Json(HttpStatusCode status, string body)
            => new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };

        /// <summary>
        /// ResetStaticKeyAsync makes a new static key, SetDynamicKey stores the key the server
        /// returned, and GetSecurityKeyAsync derives the header value through the instance.
        /// </summary>
        private class Runtime : IRuntimeInitializer
        {
            private readonly RuntimeInstance instance = new RuntimeInstance(Guid.NewGuid());
            private string staticKey = "";

            public Task<Guid> GetOrCreateRuntimeIdAsync() => Task.FromResult(instance.RuntimeInstanceId);
            public Task<RuntimeInstance> GetOrCreateInstanceAsync(bool forceRecentInformations = false) => Task.FromResult(instance);

            public Task<string> GetSecurityKeyAsync()
            {
                // Recomputed on every call, so a request built after the exchange uses the new
                // dynamic and static keys.
                instance.GenerateSecurityId(staticKey);
                return Task.FromResult(instance.SecurityId);
            }

            public Task<string> ResetStaticKeyAsync()
            {
                // 200 random bytes encode to a 268-character Base64 string, and every reset makes
                // a new one.
                staticKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(200));
                return Task.FromResult(staticKey);
            }

            public void SetDynamicKey(DynamicCommunicationKeyExchange keyExchange) => instance.DynamicKey = keyExchange.DynamicKey;
            public Task<string> GetStaticSecurityKeyAsync() => Task.FromResult(staticKey);
        }

        /// <summary>
        /// Hands Backend to HttpsCommunicator as its message handler, so no request leaves the
        /// process.
        /// </summary>
        private class Handlers : IHttpHandlerFactory
        {
            public HttpMessageHandler Handler { get; set; }
            public HttpMessageHandler GetConfiguredHttpClientHandler() => Handler;
        }

        private class Log : AbstractLogService
        {
            /// <summary>
            /// Errors are dropped; tests check outcomes through exceptions and Backend.Calls.
            /// </summary>
            protected override void LogError(ErrorLogEntry error) { }
        }

        /// <summary>
        /// Each call builds a new Runtime, so every manager starts without keys and its first
        /// request is refused.
        /// </summary>
        private static TransferManager Create(Backend backend)
        {
            var log = new Log();
            return new TransferManager(new HttpsCommunicator(
                new Runtime(), new AppConfiguration(), new SmapExceptionService(log), new Handlers { Handler = backend }, log));
        }

        [Theory]
        [InlineData(true)]   // the replay succeeds
        [InlineData(false)]  // the server still refuses the key: no second exchange
        public async Task MissingStaticKeyExchangesKeysAndReplaysTheRequestOnce(bool serverTakesNewKey)
        {
            var backend = new Backend();
            backend.Answer = _ => serverTakesNewKey
                ? Json(HttpStatusCode.OK, "{\"Users\":[{\"Email\":\"a@example.org\",\"Name\":\"A\"}]}")
                : Json(HttpStatusCode.Unauthorized, "{\"Code\":10207,\"Text\":\"Missing static key\"}");
            var transfer = Create(backend);

            if (serverTakesNewKey)
            {
                var users = await transfer.GetTaskRecipientsForTokenIdAsync(TokenId);
                Assert.Equal("a@example.org", users.Single().Email);
            }
            else
            {
                await Assert.ThrowsAsync<MissingStaticKeyException>(() => transfer.GetTaskRecipientsForTokenIdAsync(TokenId));
            }

            var route = $"GET Runtime/Tokens/{TokenId:N}/Tasks/Users";
            Assert.Equal(new[] { route, "PUT Runtime/RegisterStatic", route }, backend.Calls);
        }

        [Theory]
        [InlineData(400, "{\"Code\":10204,\"Text\":\"Wrong code\"}", typeof(InvalidSecurityCodeException), "Wrong code")]
        [InlineData(404, "{\"Code\":10320,\"Text\":\"Record gone\"}", typeof(ServerDataRecordNotFoundException), "Record gone")]
        [InlineData(403, "{\"Code\":10999,\"Text\":\"Something new\"}", typeof(SmapException), "Something new")]
        [InlineData(500, "Internal failure", typeof(SmapServerException), "Internal failure")]
        [InlineData(404, "", typeof(SmapConnectionException), "Bitte Internetverbindung prüfen.")]
        [InlineData(400, "", typeof(SmapServerException), "Das gardeLor-Team kümmert sich darum.")]
        public async Task ServerErrorBodyIsMappedToItsException(int status, string body, Type expected, string message)
        {
            var backend = new Backend { Answer = _ => Json((HttpStatusCode)status, body) };
            var transfer = Create(backend);

            // ThrowsAnyAsync accepts any subclass. IsType then demands the exact type, so the
            // 10999 row needs plain SmapException.
            var exception = await Assert.ThrowsAnyAsync<BaseJalrefenException>(() => transfer.UninstallTokenAsync(TokenId));

            Assert.IsType(expected, exception);
            Assert.Equal(message, exception.Message);
            // Mapped errors are not retried: one key exchange, then the request once more.
            Assert.Equal(3, backend.Calls.Count);
        }
    }
}
