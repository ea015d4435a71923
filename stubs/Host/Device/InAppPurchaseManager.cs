// Console host: stands in for the platform store (IInAppPurchaseManager; Android has
// none, iOS uses StoreKit). This store always answers unpaid: no payments can be made, buying and
// restoring give no purchase, and there is no incomplete transaction. As StoreKit does when payments
// are not allowed, a buy fails with a transaction error (SKErrorPaymentNotAllowed) rather than
// giving nothing. Only code can change that: a test resolves this singleton and sets Purchase (no
// command, key, date or setting does).
#nullable enable annotations
using System.Collections.Generic;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Subscription;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IInAppPurchaseManager), ServiceBehaviour.Singleton)]
    public class InAppPurchaseManager : IInAppPurchaseManager
    {
        /// <summary>The purchase the store hands out; null (the default) = unpaid. Set only by a test.</summary>
        public ApplePurchaseItem? Purchase { get; set; }

        /// <summary>Transaction ids the app finished (FinishProcess).</summary>
        public List<string> FinishedTransactions { get; } = new List<string>();

        public Task<ApplePurchaseItem> BuySubscriptionAsync() => Purchase != null
            ? Task.FromResult(Purchase)
            : Task.FromException<ApplePurchaseItem>(new PurchaseTransactionException(
                "SKErrorDomain 2: payment not allowed", "Payments are not allowed on this device.", 2, false));

        public Task<ApplePurchaseItem> RestorePurchaseAsync() => Task.FromResult(Purchase!);

        public bool CanMakePayments() => Purchase != null;

        public Task<PurchaseProductInformation> GetProductDataAsync()
            => Task.FromResult(new PurchaseProductInformation("GardeLor subscription", "Not for sale in the console host", "-"));

        public void FinishProcess(string appleTransactionId)
        {
            lock (FinishedTransactions) FinishedTransactions.Add(appleTransactionId);
        }

        public ApplePurchaseItem GetIncompleteTransaction() => null!;
    }
}
