/*
 * Runs the subscription purchase flow between the store manager and the backend transfer manager.
 * BuyAndCreateSubscriptionAsync saves the account's email as pending before it buys. This lets
 * IsAlreadyPurchasedAsync later complete an unfinished transaction for that account through
 * CorrectIncompleteTransactionIfNecessary. Both paths end in
 * CreateSubscriptionAndFinishTransactionAsync, which creates the server subscription, finishes the
 * store transaction, clears the pending email and syncs. SubscribedUser is the state these calls
 * share.
 */
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Model.Subscription;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Repo.Transfer.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.Services
{
    /// <summary>
    /// Coordinates the in-app subscription flow: buying, restoring earlier purchases, and tying a
    /// purchase to one of the device's accounts or registering it. One shared instance, so the
    /// summary page sees the SubscribedUser that the overview or purchasing page set.
    /// </summary>
    [Service(typeof(PurchaseService), ServiceBehaviour.Singleton)]
    public class PurchaseService
    {
        private readonly IInAppPurchaseManager inAppPurchaseManager;
        private readonly IAccountManagementService accountManagementService;
        private readonly ITransferManager transferManager;
        private readonly IRuntimeRepo runtimeRepo;
        private readonly UploadCenterService uploadCenterService;

        /// <summary>
        /// Null until a match in CheckIfLinkedToRegisteredUsersAsync or a finished subscription
        /// creation sets it; the register path in IsAlreadyPurchasedAsync leaves it unchanged.
        /// </summary>
        public UserLink SubscribedUser{ get; private set; }

        public PurchaseService(IInAppPurchaseManager inAppPurchaseManager, IAccountManagementService accountManagementService, ITransferManager transferManager,IRuntimeRepo runtimeRepo, UploadCenterService uploadCenterService)
        {
            this.inAppPurchaseManager = inAppPurchaseManager ?? throw new ArgumentNullException(nameof(inAppPurchaseManager));
            this.accountManagementService = accountManagementService?? throw new ArgumentNullException(nameof(accountManagementService));
            this.transferManager = transferManager?? throw new ArgumentNullException(nameof(transferManager));
            this.runtimeRepo = runtimeRepo ?? throw new ArgumentNullException(nameof(runtimeRepo));
            this.uploadCenterService = uploadCenterService ?? throw new ArgumentNullException(nameof(uploadCenterService));
        }

        /// <summary>
        /// Walks the device's accounts that have a subscription and fetches each one's subscription
        /// information from the backend, one after another. It returns true for the first account
        /// whose transaction id equals the purchase's, and that account becomes SubscribedUser.
        /// When none match, or there are no such accounts, it returns false and leaves
        /// SubscribedUser unchanged.
        /// </summary>
        public async Task<bool> CheckIfLinkedToRegisteredUsersAsync(ApplePurchaseItem purchasedItem)

        {
            if (purchasedItem == null)
            {
                throw new ArgumentNullException(nameof(purchasedItem));
            }
            foreach (UserLink user in this.accountManagementService.GetAccountIDsForDevice().Where(x=> x.HasSubscription))
            {
                SubscriptionInformation? info = await this.transferManager.GetSubscriptionInformationAsync(user.UserId).ConfigureAwait(false);

                var isTransactionIdEqual = purchasedItem.AppleTransactionId == info?.AppleTransactionId;
                if (isTransactionIdEqual)
                {
                    this.SubscribedUser = user;
                    return true;
                }
            }
            return false;
        }

        public async Task<bool> IsAlreadyPurchasedAsync()
        {
            // Runs before the restore so that an interrupted earlier purchase is tied to its
            // account first.
            await CorrectIncompleteTransactionIfNecessary().ConfigureAwait(false);
            ApplePurchaseItem purchasedItem = await this.inAppPurchaseManager.RestorePurchaseAsync().ConfigureAwait(false);

            if (purchasedItem == null)
            {
                return false;
            }

            bool isLinked = await CheckIfLinkedToRegisteredUsersAsync(purchasedItem).ConfigureAwait(false);

            if(!isLinked)
            {
                // A restored purchase that no subscribed device account owns is handed to the
                // backend's RegisterUserAsync.
                await this.transferManager.RegisterUserAsync(purchasedItem).ConfigureAwait(false);
            }

            // The store transaction is finished in both cases, but only after the backend step has
            // returned without throwing.
            this.inAppPurchaseManager.FinishProcess(purchasedItem.AppleTransactionId);
            return true;
        }

        private async Task CorrectIncompleteTransactionIfNecessary()
        {
            ApplePurchaseItem? incompleteItem = this.inAppPurchaseManager.GetIncompleteTransaction();

            if(incompleteItem == null)
            {
                return;
            }

            // BuyAndCreateSubscriptionAsync sets this before the purchase and it is cleared after
            // subscription creation, so a non-empty value means a purchase started here never
            // reached that point.
            string? email = runtimeRepo.GetPendingSubscriptionMail();

            if (string.IsNullOrEmpty(email))
            {
                return;
            }

            // SingleOrDefault throws if two device accounts share the email; when none matches,
            // the transaction stays unfinished and the email stays pending.
            UserLink? user = this.accountManagementService.GetAccountIDsForDevice().SingleOrDefault(u => u.Email == email);

            if(user != null)
            {
                await CreateSubscriptionAndFinishTransactionAsync(user, incompleteItem).ConfigureAwait(false);
            }
        }

        public Task<PurchaseProductInformation> GetProductInformationAsync()
        {
            return inAppPurchaseManager.GetProductDataAsync();
        }

        public bool CanMakePayments()
        {
            return inAppPurchaseManager.CanMakePayments();
        }

        public async Task BuyAndCreateSubscriptionAsync(UserLink user)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            // Saved before the store call so CorrectIncompleteTransactionIfNecessary can find the
            // account if the app stops between purchase and subscription creation; when the
            // purchase returns null, the email is not cleared here.
            this.runtimeRepo.SetPendingSubscriptionMail(user.Email);
            ApplePurchaseItem? purchasedItem = await this.inAppPurchaseManager.BuySubscriptionAsync().ConfigureAwait(false);

            if(purchasedItem == null)
            {
                return;
            }

            await CreateSubscriptionAndFinishTransactionAsync(user, purchasedItem).ConfigureAwait(false);
        }

        private async Task CreateSubscriptionAndFinishTransactionAsync(UserLink user, ApplePurchaseItem purchasedItem)
        {
            try
            {
                // Any exception other than EmailUsedException propagates before FinishProcess,
                // which leaves the transaction incomplete and the email pending for a later
                // recovery.
                await transferManager.CreateSubscriptionAsync(user.UserId, purchasedItem).ConfigureAwait(false);
            }
            catch(EmailUsedException)
            {
                //Fail quietly if email is already synced.
            }

            this.SubscribedUser = user;
            // The transaction is finished only after the backend call, the pending email is
            // cleared after that, and the sync runs last.
            this.inAppPurchaseManager.FinishProcess(purchasedItem.AppleTransactionId);
            this.runtimeRepo.SetPendingSubscriptionMail(null);
            await this.uploadCenterService.SyncWithBackendAsync().ConfigureAwait(false);
        }
    }
}
