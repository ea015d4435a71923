/*
 * Shared base for the purchase screens. It holds the connectivity plugin and the purchase service
 * for subclasses and derives IsOffline as the inverse of the connectivity state. A weak
 * subscription to connectivity changes raises IsOffline's change notification, so bindings on it
 * refresh when the network comes or goes.
 */
using System;
using MvvmCross.Navigation;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Runtime.ViewModel.Purchase
{
    public class AbstractPurchaseViewModel: BaseViewModel
    {
        protected readonly IConnectivity connectivity;
        protected readonly PurchaseService purchaseService;
        
        /// <summary>
        /// Held in a field so the weak connectivity subscription stays referenced and keeps firing.
        /// </summary>
        private IDisposable connectivityWeakSubscription;
        
        public AbstractPurchaseViewModel(
            IConnectivity connectivity,
            PurchaseService purchaseService,
            IMvxNavigationService navigationService) : base(navigationService)
        {
            connectivity.ThrowIfNull(nameof(connectivity));
            purchaseService.ThrowIfNull(nameof(purchaseService));
            navigationService.ThrowIfNull(nameof(navigationService));

            this.connectivity = connectivity;
            this.purchaseService = purchaseService;

            connectivityWeakSubscription = this.connectivity
                .ConnectivityChangedWeakSubscribe((_, _) => RaisePropertyChanged(() => IsOffline));
        }
        
        public bool IsOffline => !connectivity.IsConnected;
    }
}
