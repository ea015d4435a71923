/*
 * Reads and writes app values in the shared Plugin.Settings store under fixed keys, and logs some
 * security-key writes. Most getters turn "unset" into null: Guid.Empty for the runtime id, and
 * null or empty strings for the security keys.
 */
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using System;

namespace GardeLor.App.Core.Repo.Storage;

[Service(typeof(ISettings), ServiceBehaviour.Singleton, ServiceScope.Every)]
public class Settings : ISettings
{
    private readonly ILogService logService;

    private const string RuntimeIdKey = "runtime_id";
    /// <summary>
    /// Guid.Empty means "no id stored", so saving Guid.Empty reads back as null.
    /// </summary>
    private static readonly Guid RuntimeIdDefault = Guid.Empty;
    private const string StaticSecurityKey = "static_key";
    private const string DynamicSecurityKey = "dynamic_key";
    private const string PendingSubscriptionEmail = "pending_subscription_email_key";

    /// <summary>
    /// Re-reads CrossSettings.Current on each access instead of keeping its own copy.
    /// </summary>
    private static Plugin.Settings.Abstractions.ISettings AppSettings => Plugin.Settings.CrossSettings.Current;


    public Settings(ILogService logService)
    {
        this.logService = logService;
    }

    public Guid? GetAppSettingsRuntimeId()
    {
        var id = AppSettings.GetValueOrDefault(Settings.RuntimeIdKey, Settings.RuntimeIdDefault);
        if (id == Settings.RuntimeIdDefault)
        {
            return null;
        }

        return id;
    }
    public void SaveAppSettingsRuntimeId(Guid value)
    {
        AppSettings.AddOrUpdateValue(Settings.RuntimeIdKey, value);
    }
    public string? GetStaticSecurityKey()
    {
        // A null or empty stored value gives null, so callers never see an empty string.
        var key = AppSettings.GetValueOrDefault(StaticSecurityKey, (string?)null);
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        return key;
    }
    public void SaveStaticSecurityKey(string? value)
    {
        // A null value is only logged; it is still written below.
        if (value == null)
        {
            logService.Warning("StaticSecurityKey deleted");
        }
        // This runs before the write, so it checks the value stored earlier.
        if (!string.IsNullOrEmpty(AppSettings.GetValueOrDefault(StaticSecurityKey, (string?)null)))
        {
            // wird der StaticSecuritykey geschrieben, obwohl dieser bereits vorhanden war, kann man davon ausgehen, dass eine inkorrekter Key eingegeben worden ist!
            logService.Warning("StaticSecurityKey written again");
        }
        AppSettings.AddOrUpdateValue(StaticSecurityKey, value);
    }
    public string? GetDynamicSecurityId()
    {
        var key = AppSettings.GetValueOrDefault(DynamicSecurityKey, (string?)null);
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        return key;
    }
    public void SaveDynamicSecurityId(string value)
    {
        AppSettings.AddOrUpdateValue(DynamicSecurityKey, value);
    }

    public string GetPendingSubscriptionMail()
    {
        // Unlike the key getters, an empty stored string is returned unchanged and an unset value
        // gives null.
        return AppSettings.GetValueOrDefault(PendingSubscriptionEmail, (string?)null);
    }

    public void SetPendingSubscriptionMail(string? value)
    {
        AppSettings.AddOrUpdateValue(PendingSubscriptionEmail, value);
    }
}
