using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Shared.Contract.Impl
{
    /// <summary>
    /// Fixed values for every build. The SignalR endpoint is the API base without "v1/", and the
    /// app info endpoint uses plain http.
    /// </summary>
    [Service(typeof(IAppConfiguration), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class AppConfiguration : IAppConfiguration
    {
        private const string GardelorBackendApiEndPoint = "https://platform.backend.example/backend/v1/";
        private const string GardelorSignalREndpoint = "https://platform.backend.example/backend/";
        private const string GardelorAppInfoEndpoint = "http://app.backend.example/";
        private const string GardelorPushGoogleSenderId = "<GOOGLE_SENDER_ID>";
        private const string GardeloriOSIdentifier = "com.gardelor.runtime";
        private const string GardelorAppCenterIdiOS = "<APPCENTER_ID_IOS>";
        private const string GardelorAppCenterIdDroid = "<APPCENTER_ID_ANDROID>"; 
        private const string GardelorAppCenterIdUWP = "<APPCENTER_ID_UWP>"; 
        
        /// <summary>
        /// Environment variable that overrides the backend API endpoint (e.g. a local stand-in
        /// such as "http://127.0.0.1:5080/backend/v1/"). The trailing slash is required.
        /// </summary>
        public const string BackendUrlEnvironmentVariable = "GARDELOR_BACKEND_URL";

        /// <summary>
        /// Environment variable that overrides the SignalR endpoint.
        /// </summary>
        public const string SignalRUrlEnvironmentVariable = "GARDELOR_SIGNALR_URL";

        public string BackendApiEndpoint => FromEnvironment(BackendUrlEnvironmentVariable, GardelorBackendApiEndPoint);
        public string SignalREndpoint => FromEnvironment(SignalRUrlEnvironmentVariable, GardelorSignalREndpoint);
        public string AppInfoEndpoint => GardelorAppInfoEndpoint;
        public string PushGoogleSenderId => GardelorPushGoogleSenderId;
        public string iOSIdentifier => GardeloriOSIdentifier;
        public string AppCenterIdDroid => GardelorAppCenterIdDroid;
        public string AppCenterIdiOS => GardelorAppCenterIdiOS;
        public string AppCenterIdUWP => GardelorAppCenterIdUWP;

        /// <summary>
        /// Returns the variable's value when it is set and not blank, otherwise the built-in
        /// default. Read on every access so a test can set the variable at run time.
        /// </summary>
        private static string FromEnvironment(string variable, string defaultValue)
        {
            var value = global::System.Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
        }
    }
}
