/*
 * Declares get and save pairs for an app-settings runtime id, which may be absent, a static
 * security key, a dynamic security id and a pending subscription mail.
 */
using System;

namespace GardeLor.App.Core.Repo.Storage
{
    /// <summary>
    /// Interface to describe the ISettings
    /// </summary>
    public interface ISettings
    {
        Guid? GetAppSettingsRuntimeId();

        void SaveAppSettingsRuntimeId(Guid value);

        string GetStaticSecurityKey();

        void SaveStaticSecurityKey(string value);

        string GetDynamicSecurityId();

        void SaveDynamicSecurityId(string value);

        string GetPendingSubscriptionMail();

        void SetPendingSubscriptionMail(string value);
    }
}
