/*
 * Builds relative URIs for backend endpoints by filling route templates with string.Format and
 * wrapping the result in a relative Uri. Every public getter passes its template and arguments to
 * GetRoute, so the templates hold the fixed path text and each call supplies the ids and version.
 * Guid placeholders use the "N" format, 32 hex digits without hyphens, so token
 * 00112233-4455-6677-8899-aabbccddeeff becomes "Runtime/Tokens/00112233445566778899aabbccddeeff".
 * The class keeps no state, so the getters can be called in any order.
 */
using System;

using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Repo.Transfer.Config
{
    internal static class BackendRoutes
    {
        private const string HelloPingRoute = "Runtime";

        private const string RegisterStaticKeyRoute = "Runtime/RegisterStatic";

        private const string RegisterTokenRoute = "Runtime/Tokens";

        private const string TokenRoute = "Runtime/Tokens/{0:N}";

        private const string TokenTaskRecipientsRoute = "Runtime/Tokens/{0:N}/Tasks/Users";

        /// <summary>
        /// Placeholder {1} has no format specifier, so the version goes in through its string form.
        /// The record, state, commit, files and export templates below repeat this
        /// token-and-version prefix before "/Data".
        /// </summary>
        private const string TokenAndVersionRoute = "Runtime/Tokens/{0:N}/{1}";

        private const string TokenAssetRoute = "Runtime/Tokens/{0:N}/Assets/{1:N}";

        private const string TokensDataRoute = "Runtime/Tokens/{0:N}/Data";

        private const string TokenCreateRecordRoute = "Runtime/Tokens/{0:N}/{1}/Data";

        private const string TokenRecordRoute = "Runtime/Tokens/{0:N}/{1}/Data/{2:N}";

        private const string TokenRecordStateRoute = "Runtime/Tokens/{0:N}/{1}/Data/{2:N}/State";

        private const string TokenCommitDataRoute = "Runtime/Tokens/{0:N}/{1}/Data/{2:N}/Commit";

        private const string TokenDataFilesRoute = "Runtime/Tokens/{0:N}/{1}/Data/{2:N}/Files/{3:N}";

        /// <summary>
        /// The record Guid is followed directly by ".pdf" with no slash, so a record id ending in
        /// "ff" gives a path ending in "ff.pdf".
        /// </summary>
        private const string TokenDataExportRoute = "Runtime/Tokens/{0:N}/{1}/Data/{2:N}.pdf";

        private const string DemoTokenRoute = "Runtime/DemoTokens";

        /// <summary>
        /// Takes the token Guid, the asset Guid and then the security id string, which is inserted
        /// as given with no format specifier.
        /// </summary>
        private const string DemoTokenLogoRoute = "Runtime/DemoTokens/{0:N}/Assets/{1:N}/{2}";

        private const string TokenPreviewRoute = "Runtime/PreviewToken/{0:N}/{1}";

        /// <summary>
        /// The bare user path; the tokens and subscription templates below add one segment after
        /// the same user Guid.
        /// </summary>
        private const string UnRegisterDeviceRoute = "Runtime/User/{0:N}";

        private const string RuntimeUserTokensRoute = "Runtime/User/{0:N}/Tokens";
        private const string RegisterUserRoute      = "Runtime/User/StartRegister";

        private const string RestoreRegisterUserRoute = "Runtime/User/ViaPurchase";
        private const string SubscriptionRoute        = "Runtime/User/{0:N}/Subscription";

        /// <summary>
        /// Arguments must come in placeholder order. If a template needs more arguments than are
        /// supplied, string.Format throws FormatException. Extra arguments are ignored, and a null
        /// argument becomes an empty segment. UriKind.Relative makes the Uri constructor reject any
        /// string that forms an absolute URI, and these "Runtime" paths do not.
        /// </summary>
        private static Uri GetRoute(string routeTemplate, params object[] args)
        {
            var route = new Uri(string.Format(routeTemplate, args), UriKind.Relative);

            return route;
        }

        public static Uri GetTokenRoute(Guid tokenId)
            => GetRoute(TokenRoute, tokenId);

        /// <summary>
        /// The version segment is whatever VersionInfo's string conversion yields, so two
        /// VersionInfo values with the same text give the same route.
        /// </summary>
        public static Uri GetTokenAndVersionRoute(Guid tokenId, VersionInfo version)
            => GetRoute(TokenAndVersionRoute, tokenId, version);

        public static Uri GetCreateRecordRoute(Guid tokenId, VersionInfo version)
            => GetRoute(TokenCreateRecordRoute, tokenId, version);

        public static Uri GetDataRoute(Guid tokenId)
            => GetRoute(TokensDataRoute, tokenId);

        public static Uri GetTokenRecordRoute(Guid tokenId, VersionInfo version, Guid recordId)
            => GetRoute(TokenRecordRoute, tokenId, version, recordId);

        /// <summary>
        /// Templates without placeholders are passed with no arguments and come back unchanged as
        /// relative Uris.
        /// </summary>
        public static Uri GetRegisterTokenRoute()
            => GetRoute(RegisterTokenRoute);

        public static Uri GetStartRegisterUserRoute()
            => GetRoute(RegisterUserRoute);

        public static Uri GetHelloPingRoute()
            => GetRoute(HelloPingRoute);

        public static Uri GetTokenRecordStateRoute(Guid tokenId, VersionInfo version, Guid recordId)
            => GetRoute(TokenRecordStateRoute, tokenId, version, recordId);

        public static Uri GetTokenCommitDataRoute(Guid tokenId, VersionInfo version, Guid recordId)
            => GetRoute(TokenCommitDataRoute, tokenId, version, recordId);

        public static Uri GetTokenAssetRoute(Guid tokenId, Guid assetId)
            => GetRoute(TokenAssetRoute, tokenId, assetId);

        public static Uri GetTokenDataFilesRoute(Guid tokenId, VersionInfo version, Guid recordId, Guid fileId)
            => GetRoute(TokenDataFilesRoute, tokenId, version, recordId, fileId);

        public static Uri GetTokenDataExportRoute(Guid tokenId, VersionInfo version, Guid recordId)
            => GetRoute(TokenDataExportRoute, tokenId, version, recordId);

        public static Uri GetTokenPreviewRoute(Guid tokenId, string securityId)
            => GetRoute(TokenPreviewRoute, tokenId, securityId);

        public static Uri GetDemoTokenRoute()
            => GetRoute(DemoTokenRoute);

        /// <summary>
        /// Uses DemoTokenLogoRoute, which expects token, asset and security id in exactly this
        /// argument order.
        /// </summary>
        public static Uri GetDemoTokenAssetRoute(Guid tokenId, Guid assetId, string securityId)
            => GetRoute(DemoTokenLogoRoute, tokenId, assetId, securityId);

        public static Uri GetUnRegisterDeviceRoute(Guid userId)
            => GetRoute(UnRegisterDeviceRoute, userId);

        public static Uri GetRuntimeUserTokensRoute(Guid userId)
            => GetRoute(RuntimeUserTokensRoute, userId);

        public static Uri GetSubscriptionRoute(Guid userId)
            => GetRoute(SubscriptionRoute, userId);

        public static Uri GetRestoreRegisterUserRoute()
            => GetRoute(RestoreRegisterUserRoute);

        public static Uri GetSetStaticKeyRoute()
            => GetRoute(RegisterStaticKeyRoute);

        public static Uri GetTokenTaskRecipientsRoute(Guid tokenId)
            => GetRoute(TokenTaskRecipientsRoute, tokenId);
    }
}
