using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    [Service(typeof(IRuntimeRepo), ServiceBehaviour.Singleton)]
    public class RuntimeRepo : AbstractIoRepoBase, IRuntimeRepo
    {
        private const int StaticKeyBytes = 200;
        private readonly ISettings settings;

        private RuntimeInfo runtimeInfo;

        public RuntimeRepo(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync,
            IJSONFileValidator jsonFileValidator, ILogService logService, ISettings settings) :
            base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
            if (fileStorage == null)
                throw new ArgumentNullException(nameof(fileStorage));

            if (fileStorageAsync == null)
                throw new ArgumentNullException(nameof(fileStorageAsync));

            if (jsonFileValidator == null)
                throw new ArgumentNullException(nameof(jsonFileValidator));

            if (logService == null)
                throw new ArgumentNullException(nameof(logService));

            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // Starts with an empty RuntimeInfo, so the first ID or key lookup always triggers the
            // file load.
            runtimeInfo = new RuntimeInfo();
            this.settings = settings;
        }

        /// <summary>
        /// Gibt an, ob die Installation noch frisch erstellt wurde, und noch keinen
        /// Sync mit dem Server abgeschlossen wurde.
        /// </summary>
        public bool IsFreshInstallation { get; private set; }

        public async Task<Guid> GetRuntimeIdAsync()
        {
            await EnsureRuntimeInfoLoadedAsync().ConfigureAwait(false);
            // Runs the load on first use, so the ID returned is the one stored in both the file
            // and settings.
            return runtimeInfo.RuntimeId;
        }

        public string? GetDynamicCommunicationKey()
        {
            return settings.GetDynamicSecurityId();
        }

        public void SetDynamicCommunicationKey(string value)
        {
            // Null is rejected, but an empty string is silently ignored, so an empty value never
            // overwrites a stored dynamic key.
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            if (string.IsNullOrEmpty(value))
                return;

            settings.SaveDynamicSecurityId(value);
        }

        public async Task<string> ResetStaticKeyAsync()
        {
            // The runtime info is loaded first, then the old key is cleared in settings and a new
            // key replaces it in memory and in settings.
            await EnsureRuntimeInfoLoadedAsync().ConfigureAwait(false);
            settings.SaveStaticSecurityKey(null);
            runtimeInfo.StaticKey = GenerateNewStaticKey();
            settings.SaveStaticSecurityKey(runtimeInfo.StaticKey);
            // Persists the new key, so the file matches the returned key.
            await SaveRuntimeInfoAsync().ConfigureAwait(false);

            return runtimeInfo.StaticKey;
        }

        public async Task<string> GetStaticCommunicationKeyAsync()
        {
            await EnsureRuntimeInfoLoadedAsync().ConfigureAwait(false);

            if (runtimeInfo.StaticKey == null)
                throw new InvalidOperationException();

            return runtimeInfo.StaticKey;
        }

        /// <summary>
        /// Reloads only while the ID is Guid.Empty or the static key is null or empty. Once both
        /// are set, calls read the cached instance without locking.
        /// </summary>
        private async Task EnsureRuntimeInfoLoadedAsync()
        {
            if (runtimeInfo.RuntimeId == Guid.Empty ||
                string.IsNullOrEmpty(runtimeInfo.StaticKey))
            {
                await LoadRuntimeInfoAsync().ConfigureAwait(false);
            }
        }

        private async Task LoadRuntimeInfoAsync()
        {
            // Checked again inside the critical section. Two callers can both pass the outer
            // check, and only the first should read, repair and write, so a fresh install does not
            // generate two different IDs or keys.
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                if (runtimeInfo.RuntimeId == Guid.Empty ||
                    string.IsNullOrEmpty(runtimeInfo.StaticKey))
                {
                    var filesystemRuntimeInfo = await LoadRuntimeInfoFromFileAsync()
                        .ConfigureAwait(false);

                    // A missing runtime file becomes an empty RuntimeInfo. Both helpers then treat
                    // it like a damaged file and fall back to settings or to new values.
                    runtimeInfo = filesystemRuntimeInfo ?? new RuntimeInfo();
                    // The ID is resolved before the key, and the file is written last. By then
                    // settings already hold the repaired values, so after this block the file and
                    // settings agree.
                    runtimeInfo.RuntimeId = ReadOrGenerateRuntimeId(runtimeInfo);
                    runtimeInfo.StaticKey = ReadOrGenerateStaticKey(runtimeInfo);
                    await SaveRuntimeInfoAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Gibt den Runtime-Wert zur eindeutigen Identifizierung des Devices zurück.
        /// <para>
        /// Warum so gelöst? Begonnen hatten wir für dynamische und statische
        /// Security-Key die liegen in den Settings (i.d.R. SharedPreferences)
        /// und sind somit nach Uninstall weg. Vorher hatte der Wert Runtimeid
        /// in runtime.json hat noch niemand benutzt und lag sehr versteckt
        /// im Database/ Ordner Für Case 0003010 und Co. beschlossen wir die
        /// generierten Guids dem Client mitzugeben und nicht mehr neu zu generieren,
        /// damit die Server- und die Client-Seite nach Uninstall/ Reinstall,
        /// Addressänderung usw. weiß, dass sie mit demselben Client spricht.
        /// </para>
        /// Ist einer der Files GeolocationData, <see cref="RuntimeInfo.StaticKey"/> oder
        /// <see cref="RuntimeInfo.RuntimeId"/> beschädigt oder nicht vorhanden, werden Daten aus
        /// Settings oder Runtime.json (was immer vorhanden ist), übernommen. Sind beide File und Settings
        /// nicht verfügbar, wird ein neuer Wert in File Runtime.json und Settings geschrieben.
        /// </summary>
        /// <param name="filesystemRuntimeInfo">Gelesene Werte aus Runtime.json</param>
        private Guid ReadOrGenerateRuntimeId(RuntimeInfo filesystemRuntimeInfo)
        {
            var settingsRuntimeId = settings.GetAppSettingsRuntimeId();

            // The file copy is empty. Settings are used if present, and a new ID is created only
            // when both copies are empty.
            if (filesystemRuntimeInfo.RuntimeId == Guid.Empty)
            {
                // Wenn eine alte Version updated wird, dann gibt es vorher ggf. nur einen Eintrag im
                // Settings-Repo, aber noch keine Runtime.json.
                // Dann übernehmen wir den bisherigen Wert aus den AppSettings.
                if (settingsRuntimeId != null)
                    return (Guid)settingsRuntimeId;

                // Beide Quellen leer, also muss ein neuer Wert berechnet werden
                var newRuntimeId = CreateNewRuntimeIdForNewInstallation();
                settings.SaveAppSettingsRuntimeId(newRuntimeId);
                return newRuntimeId;
            }

            // The file wins whenever it has an ID. A missing or different settings value is
            // overwritten with the file value and logged as an error.
            if (settingsRuntimeId == null || settingsRuntimeId != filesystemRuntimeInfo.RuntimeId)
            {
                logService.Error($"RuntimeId aus Settings \"{settingsRuntimeId}\" und Runtime.json " +
                                    $"Datei \"{filesystemRuntimeInfo.RuntimeId}\" stimmen nicht überein. Wert wird aus Datei in Settings recovered.");
                settings.SaveAppSettingsRuntimeId(filesystemRuntimeInfo.RuntimeId);
                return filesystemRuntimeInfo.RuntimeId;
            }
            return (Guid)settingsRuntimeId;
        }

        private Guid CreateNewRuntimeIdForNewInstallation()
        {
            // This is the only place that sets IsFreshInstallation. It turns true only when
            // neither the file nor settings had an ID, and nothing in this class sets it back.
            IsFreshInstallation = true;
            return Guid.NewGuid();
        }

        /// <summary>
        /// Gibt den Runtime-Wert für <see cref="RuntimeInfo.StaticKey"/> zurück.
        /// <para>
        /// Warum so gelöst? Begonnen hatten wir für dynamische und statische
        /// Security-Key die liegen in den Settings (i.d.R. SharedPreferences)
        /// und sind somit nach Uninstall weg. Vorher hatte der Wert Runtimeid
        /// in runtime.json hat noch niemand benutzt und lag sehr versteckt
        /// im Database/ Ordner Für Case 0003010 und Co. beschlossen wir die
        /// generierten Guids dem Client mitzugeben und nicht mehr neu zu generieren,
        /// damit die Server- und die Client-Seite nach Uninstall/ Reinstall,
        /// Addressänderung usw. weiß, dass sie mit demselben Client spricht.
        /// </para>
        /// Unterschied dieser Methode zu RuntimeId ist der, dass verschiedene
        /// Benutzer*innen auf demselben Device den StaticKey verwenden können sowie 
        /// bisher nur der Datei-Key verwendet wurde. 
        /// </summary>
        /// <param name="filesystemRuntimeInfo">Gelesene Werte aus Runtime.json</param>
        private string ReadOrGenerateStaticKey(RuntimeInfo filesystemRuntimeInfo)
        {
            var settingsStaticKey = settings.GetStaticSecurityKey();

            // Same precedence as the runtime ID. The file wins, settings fill an empty file, and a
            // new key is created only when both are empty. Unlike the ID, no fresh-installation
            // flag is set here.
            if (filesystemRuntimeInfo.StaticKey.IsNullOrEmpty())
            {
                if (!settingsStaticKey.IsNullOrEmpty())
                    return settingsStaticKey!;

                // Beide Quellen leer, also muss ein neuer Wert berechnet werden
                var newStaticKey = GenerateNewStaticKey();
                settings.SaveStaticSecurityKey(newStaticKey);
                return newStaticKey;
            }

            if (!settingsStaticKey.IsNullOrEmpty() && settingsStaticKey == filesystemRuntimeInfo.StaticKey)
                return settingsStaticKey!;

            // A mismatch is only a warning here, while the ID mismatch is logged as an error. The
            // file value is copied into settings.
            logService.Warning("StaticSecurityKey aus Settings und Runtime.json " +
                                "Datei stimmen nicht überein. Wert wird aus Datei in Settings recovered.");
            settings.SaveStaticSecurityKey(filesystemRuntimeInfo.StaticKey);
            return filesystemRuntimeInfo.StaticKey!;
        }

        /// <summary>
        /// Außerdem wurden wichtige Informationen früher in Settings gespeichert, passen
        /// aber eher auf dieses Repo, das ohnehin für file-nahe Sachen zuständig ist.
        /// </summary>
        private static string GenerateNewStaticKey()
        {
            // With 200 random bytes, Base64 gives 268 characters (67 groups of 3 bytes, each
            // encoded as 4 characters).
            var randomFileStaticKeyAsBytes = new byte[StaticKeyBytes];
            // Uses the cryptographic generator, not System.Random, because the value serves as a
            // communication key.
            using var crypto = RandomNumberGenerator.Create();
            crypto.GetBytes(randomFileStaticKeyAsBytes);
            return Convert.ToBase64String(randomFileStaticKeyAsBytes);
        }

        private Task SaveRuntimeInfoAsync()
        {
            var fileName = StorageFolders.GetRuntimeFile();
            // syncSave is passed as true for every write of the runtime file.
            return WriteJsonAsync(runtimeInfo, fileName, syncSave: true);
        }

        private async Task<RuntimeInfo?> LoadRuntimeInfoFromFileAsync()
        {
            var fileName = StorageFolders.GetRuntimeFile();
            // Returns null instead of reading when the file does not exist. The caller turns null
            // into an empty RuntimeInfo.
            if (!FileStorage.Exists(fileName))
                return null;

            return await ReadJsonAsync<RuntimeInfo>(fileName)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Gibt eine zu Testzwecken gemailte Mail-Adresse für das Registrierungs-Mail
        /// zurück.
        /// </summary>
        public string? GetPendingSubscriptionMail()
        {
            return settings.GetPendingSubscriptionMail();
        }

        public void SetPendingSubscriptionMail(string value)
        {
            settings.SetPendingSubscriptionMail(value);
        }
    }
}
