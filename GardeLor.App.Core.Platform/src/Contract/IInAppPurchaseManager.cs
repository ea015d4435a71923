using System.Threading.Tasks;
using GardeLor.App.Core.Model.Subscription;

namespace GardeLor.App.Core.Platform.Contract
{
    /// <summary>
    /// Datacontract for platformspecific In-App Purchase manager for iOS and Android
    /// </summary>
    public interface IInAppPurchaseManager
    {
        /// <summary>
        /// Starts subscribing a subscription
        /// </summary>
        /// <returns></returns>
        Task<ApplePurchaseItem> BuySubscriptionAsync();

        /// <summary>
        /// Restores a subscription
        /// </summary>
        /// <returns></returns>
        Task<ApplePurchaseItem> RestorePurchaseAsync();

        /// <summary>
        /// Specifies if the user is able to make payments
        /// </summary>
        /// <returns></returns>
        bool CanMakePayments();

        /// <summary>
        /// Starts fetching product information
        /// </summary>
        /// <returns></returns>
        Task<PurchaseProductInformation> GetProductDataAsync();

        /// <summary>
        /// Removes unfinished payments from the payment queue.
        /// </summary>
        /// <param name="appleTransactionId"></param>
        void FinishProcess(string appleTransactionId);
        
        /// <summary>
        /// Starts fetching an incomplete transaction if there are some
        /// </summary>
        /// <returns></returns>
        ApplePurchaseItem GetIncompleteTransaction();
    }
}
