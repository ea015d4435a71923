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
        
        public string BackendApiEndpoint => GardelorBackendApiEndPoint;
        public string SignalREndpoint => GardelorSignalREndpoint;
        public string AppInfoEndpoint => GardelorAppInfoEndpoint;
        public string PushGoogleSenderId => GardelorPushGoogleSenderId;
        public string iOSIdentifier => GardeloriOSIdentifier;
        public string AppCenterIdDroid => GardelorAppCenterIdDroid;
        public string AppCenterIdiOS => GardelorAppCenterIdiOS;
        public string AppCenterIdUWP => GardelorAppCenterIdUWP;
    }
}
