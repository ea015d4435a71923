// Console host: stands in for 010 DeviceInformationService (Android display metrics,
// Build.Model/Release, system locale, Firebase push token). Reports the host as an Android
// device (the host plays Android's part) with a fixed phone-sized screen and no push token.
#nullable enable annotations
using System;
using System.Globalization;
using System.Threading.Tasks;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IDeviceInformationService), ServiceBehaviour.Singleton)]
    public class DeviceInformationService : IDeviceInformationService
    {
        /// <summary>1920 x 1080 px at 480 dpi: 4 x 2.25 inches, about 4.59 inches across.</summary>
        public Task<ScreenSize> GetScreenInformationAsync()
            => Task.FromResult(new ScreenSize(1920, 1080, Math.Sqrt(4.0 * 4.0 + 2.25 * 2.25)));

        public PlatformEnum Platform => PlatformEnum.Android;

        public string DeviceType => "GardeLor console host";

        public string SystemVersion => Environment.OSVersion.VersionString;

        /// <summary>The current culture in Android's locale form ("de_DE"); "en_US" when the culture is invariant.</summary>
        public string Language
        {
            get
            {
                var name = CultureInfo.CurrentUICulture.Name;
                return string.IsNullOrEmpty(name) ? "en_US" : name.Replace('-', '_');
            }
        }

        /// <summary>There is no push service here; Android answers null as well when no token can be had.</summary>
        public Task<string> GetPushRegistrationAsync(bool forceRecentPush = false) => Task.FromResult<string>(null!);
    }
}
