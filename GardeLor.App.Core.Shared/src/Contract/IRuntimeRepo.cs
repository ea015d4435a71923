/*
 * Contract for runtime data: a runtime id, a dynamic key read and set synchronously, a static key
 * fetched or reset asynchronously, and a pending subscription mail.
 */
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Shared.Contract
{
    public interface IRuntimeRepo
    {
        Task<Guid> GetRuntimeIdAsync();
        string GetDynamicCommunicationKey();
        Task<string> GetStaticCommunicationKeyAsync();
        void SetDynamicCommunicationKey(string value);
        Task<string> ResetStaticKeyAsync();
        string GetPendingSubscriptionMail();
        void SetPendingSubscriptionMail(string value);
        bool IsFreshInstallation { get; }
    }
}
