/*
 * Builds and caches a description of the running app instance, combining the runtime id and
 * dynamic key from the repository with device, screen and push-registration data from the device
 * service and the assembly version. Later calls return the cached instance unless a refresh is
 * forced. SetDynamicKey and GetSecurityKeyAsync work on that cached instance, so
 * GetOrCreateInstanceAsync must run first: before that, SetDynamicKey throws for a non-empty key
 * and GetSecurityKeyAsync returns null. The remaining key methods pass straight through to the
 * repository.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.Queue
{
    [Service(typeof(IRuntimeInitializer), ServiceBehaviour.Singleton)]
    public class RuntimeInitializer : IRuntimeInitializer
    {
        private readonly IDeviceInformationService deviceInformationService;
        private readonly IRuntimeRepo runtimeRepo;

        public RuntimeInitializer(IDeviceInformationService deviceInformationService, IRuntimeRepo runtimeRepo)
        {
            this.deviceInformationService = deviceInformationService ?? throw new ArgumentNullException(nameof(deviceInformationService));
            this.runtimeRepo = runtimeRepo ?? throw new ArgumentNullException(nameof(runtimeRepo));
        }

        /// <summary>
        /// Null until the first GetOrCreateInstanceAsync completes, then replaced by every call
        /// that builds a new instance.
        /// </summary>
        private RuntimeInstance? currentInstance;

        public async Task<RuntimeInstance> GetOrCreateInstanceAsync(bool forceRecentInformations = false)
        {
            if (!forceRecentInformations && currentInstance is not null)
                return currentInstance;

            // storage informations
            var runtimeInstanceId = await GetOrCreateRuntimeIdAsync().ConfigureAwait(false);
            // Read synchronously before the critical section, so a key stored by SetDynamicKey is
            // carried into any rebuilt instance.
            var dynamicKey = runtimeRepo.GetDynamicCommunicationKey();

            // The section is created with this object as its argument and disposed when the block
            // ends, including when a device call throws.
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                var newRuntimeInstance = new RuntimeInstance(runtimeInstanceId)
                {
                    Version = GetAssemblyVersion(),
                    DeviceType = deviceInformationService.DeviceType,
                    Platform = deviceInformationService.Platform,
                    SystemVersion = deviceInformationService.SystemVersion,
                    Language = deviceInformationService.Language,
                    DynamicKey = dynamicKey
                };

                var screenInformation = await deviceInformationService.GetScreenInformationAsync().ConfigureAwait(false);
                newRuntimeInstance.ScreenHeight = screenInformation.Height;
                newRuntimeInstance.ScreenWidth = screenInformation.Width;
                newRuntimeInstance.ScreenDiagonal = screenInformation.Diagonal;

                // The force flag is passed on, so a forced refresh also asks the device service
                // for current push registration; a null result is stored as default.
                newRuntimeInstance.PushRegistration = (await deviceInformationService.GetPushRegistrationAsync(forceRecentInformations).ConfigureAwait(false)) ?? default;

                // Caching and returning in one step means the fast path above returns exactly this
                // object on later calls.
                return currentInstance = newRuntimeInstance;
            }
        }

        public Task<Guid> GetOrCreateRuntimeIdAsync() => runtimeRepo.GetRuntimeIdAsync();
        public Task<string?> GetStaticSecurityKeyAsync() => runtimeRepo.GetStaticCommunicationKeyAsync();
        public Task<string?> ResetStaticKeyAsync() => runtimeRepo.ResetStaticKeyAsync();

        public void SetDynamicKey(DynamicCommunicationKeyExchange? keyExchange)
        {
            var key = keyExchange?.DynamicKey;
            // A missing or empty key returns early, leaving both the cached instance and the
            // stored key unchanged.
            if (key.IsNullOrEmpty())
                return;
            if (currentInstance is null)
                throw new InvalidOperationException();
            // Set in memory and in the repository, so the current instance and any later rebuilt
            // one share the same key.
            currentInstance.DynamicKey = key;
            runtimeRepo.SetDynamicCommunicationKey(key);
        }

        public async Task<string?> GetSecurityKeyAsync()
        {
            if (currentInstance == null)
                return null;
            var staticKey = await runtimeRepo.GetStaticCommunicationKeyAsync().ConfigureAwait(false);
            // The static key is fetched from the repository on every call, so the security id is
            // regenerated from its current value each time.
            currentInstance.GenerateSecurityId(staticKey);
            return currentInstance.SecurityId;
        }

        private static Version GetAssemblyVersion()
        {
            var version = typeof(RuntimeInitializer).GetTypeInfo().Assembly.GetName().Version;
            return version;
        }
    }
}
