/*
 * Drives the purchase overview screen. Start, and every connectivity change that leaves the device
 * online, run InitLoadingAsync, which fetches product information until it has been loaded once.
 * Both commands are usable only while online. Each first calls CheckPurchaseStateAsync, which asks
 * the purchase service whether a purchase already exists and turns known errors into alerts and a
 * null result. The purchase command then opens either the summary or the purchasing page. The
 * restore command opens the summary or tells the user there is nothing to restore.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Subscription;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.Purchase
{
    [Service(typeof(PurchaseOverviewViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class PurchaseOverviewViewModel : AbstractPurchaseViewModel
    {
        private readonly IUserDialogs userDialogs;

        private PurchaseProductInformation? purchaseProductInformation;
        private AsyncCommand? checkPurchaseStateCommand;
        /// <summary>
        /// A second connectivity subscription, separate from the base class one, that triggers a
        /// reload when the device comes back online. It is stored so it stays alive.
        /// </summary>
        private IDisposable connectivityChangedWeakSubscription;
        private AsyncCommand? restoreCommand;

        public PurchaseOverviewViewModel(
            IConnectivity connectivity,
            IUserDialogs userDialogs,
            PurchaseService purchaseService,
            IMvxNavigationService navigationService) 
            : base(connectivity, purchaseService, navigationService)
        {
            connectivity.ThrowIfNull(nameof(connectivity));
            userDialogs.ThrowIfNull(nameof(userDialogs));
            purchaseService.ThrowIfNull(nameof(purchaseService));
            navigationService.ThrowIfNull(nameof(navigationService));

            this.userDialogs = userDialogs;

            connectivityChangedWeakSubscription = this.connectivity
                .ConnectivityChangedWeakSubscribe((_, _) => ConnectionChanged());
        }

        /// <summary>
        /// Runs on every connectivity change but reloads only when online. If product information
        /// was already loaded, InitLoadingAsync returns at once, so repeated reconnects do not
        /// fetch again.
        /// </summary>
        private void ConnectionChanged()
        {
            if (!IsOffline)
            {
                Async.Run(InitLoadingAsync());
            }
        }
        
        public PurchaseProductInformation? PurchaseProductInformation
        {
            get => purchaseProductInformation;
            set => SetProperty(ref purchaseProductInformation, value);
        }
        
        /// <summary>
        /// Tied to IsOffline through the attribute. Execution is gated by CanCheckPurchaseState,
        /// which returns false while offline.
        /// </summary>
        [DependsOn(nameof(IsOffline))]
        public AsyncCommand CheckPurchaseStateCommand =>
            checkPurchaseStateCommand ??= new AsyncCommand(RestoreOrPurchaseAsync, CanCheckPurchaseState);
            
        [DependsOn(nameof(IsOffline))]
        public AsyncCommand RestoreCommand =>
            restoreCommand ??= new AsyncCommand(RestoreAsync, CanCheckPurchaseState);
            
        private bool CanCheckPurchaseState() => !IsOffline;

        /// <summary>
        /// Loading is started without being awaited, so Start returns before the store has
        /// answered.
        /// </summary>
        public override void Start() => Async.Run(InitLoadingAsync());

        private async Task InitLoadingAsync()
        {
            if (PurchaseProductInformation != null)
            {
                // In use case purchase -> cancel -> failed to download products from store (network error,
                // e.g.), then connection available and we retry the purchase, do not download products again
                return;
            }

            // When offline, the alert is awaited and the method then continues on to the store
            // calls below.
            if (IsOffline)
            {
                var config = new AlertConfig
                {
                    Title = AppResources.PurchaseOverview_ConnectionErrorDialog_Title,
                    Message = AppResources.PurchaseOverview_ConnectionErrorDialog_Message
                };
                
                await userDialogs.AlertAsync(config);
            }

            // The loading indicator is shown with empty text. The finally block hides it even if a
            // store call throws.
            userDialogs.ShowLoading(string.Empty);
            try
            {
                // When payments are not possible, the indicator is hidden first so the alert is
                // not covered. PurchaseProductInformation stays null, so a later online change
                // tries again.
                if (!purchaseService.CanMakePayments())
                {
                    userDialogs.HideLoading();
                    
                    var config = new AlertConfig
                    {
                        Title = AppResources.PurchaseOverview_CantMakePaymentsDialog_Title,
                        Message = AppResources.PurchaseOverview_CantMakePaymentsDialog_Message
                    };
                    
                    await userDialogs.AlertAsync(config);
                    
                    return;
                }

                // An exception from the store call is not caught here. It propagates after the
                // finally block has hidden the indicator.
                PurchaseProductInformation = await purchaseService.GetProductInformationAsync();
            }
            finally
            {
                userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// A null result means an error was already shown to the user or the user cancelled, so no
        /// navigation happens.
        /// </summary>
        private async Task RestoreOrPurchaseAsync()
        {
            var isPurchased = await CheckPurchaseStateAsync();
            if (!isPurchased.HasValue)
            {
                return;
            }
            
            if (isPurchased.Value)
            {
                await NavigationService.Navigate<PurchaseSummeryViewModel>();
            }
            else
            {
                await NavigationService.Navigate<PurchasingViewModel>();
            }
        }

        /// <summary>
        /// Same state check as the purchase command. When nothing is purchased, this shows an alert
        /// instead of opening the purchasing page.
        /// </summary>
        private async Task RestoreAsync()
        {
            var isPurchased = await CheckPurchaseStateAsync();
            if (!isPurchased.HasValue)
            {
                return;
            }
            
            if (isPurchased.Value)
            {
                await NavigationService.Navigate<PurchaseSummeryViewModel>();
            }
            else
            {
                await userDialogs.AlertAsync(
                    AppResources.PurchaseOverview_NothingToRestore_Message,
                    AppResources.PurchaseOverview_NothingToRestore_Title,
                    AppResources.PurchaseOverview_NothingToRestore_Ok);
            }
        }

        /// <summary>
        /// Returns true if already purchased and false if not. It returns null when a
        /// PurchaseTransactionException or an InvalidSubscriptionException was caught. The inner
        /// finally hides the loading indicator before any catch block shows its alert. Other
        /// exception types propagate to the caller.
        /// </summary>
        private async Task<bool?> CheckPurchaseStateAsync()
        {
            try
            {
                userDialogs.ShowLoading(string.Empty);
                try
                {
                    return await purchaseService.IsAlreadyPurchasedAsync();
                }
                finally
                {
                    userDialogs.HideLoading();                    
                }
            }
            catch (PurchaseTransactionException purchaseTransactionException)
            {
                // A cancellation by the user produces no alert but still returns null.
                if (!purchaseTransactionException.IsUserCancelled)
                {
                    await userDialogs.AlertAsync(
                        purchaseTransactionException.LocalizedDescription,
                        AppResources.PurchaseOverview_PurchaseTransactionErrorDialog_Title);
                }
            }
            catch (InvalidSubscriptionException)
            {
                var config = new AlertConfig
                {
                    Title = AppResources.PurchaseOverview_GardeLorSubscriptionNotFoundDialog_Title,
                    Message = AppResources.PurchaseOverview_GardeLorSubscriptionNotFoundDialog_Message
                };
                
                await userDialogs.AlertAsync(config);
            }

            // Reached only after one of the caught exceptions.
            return null;
        }
    }
}
