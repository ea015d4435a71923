/*
 * Summary screen reached after a successful purchase or restore. Start loads the product
 * information and then the subscribed user's email. Setting the email also raises a change
 * notification for the get-started text, which formats that email into a resource string.
 * NavigateToStartPage moves on to the list of smaps.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Subscription;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.Purchase
{
    [Service(typeof(PurchaseSummeryViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class PurchaseSummeryViewModel : AbstractPurchaseViewModel
    {
        private PurchaseProductInformation? purchaseProductInformation;
        private string? accountEmail;
        private AsyncCommand? navigateToStartPage;

        public PurchaseSummeryViewModel(
            IConnectivity connectivity,
            PurchaseService purchaseService,
            IMvxNavigationService navigationService) 
            : base(connectivity, purchaseService, navigationService)
        {
            connectivity.ThrowIfNull(nameof(connectivity));
            purchaseService.ThrowIfNull(nameof(purchaseService));
            navigationService.ThrowIfNull(nameof(navigationService));
        }

        public PurchaseProductInformation? PurchaseProductInformation
        {
            get => purchaseProductInformation;
            set => SetProperty(ref purchaseProductInformation, value);
        }

        public AsyncCommand NavigateToStartPage =>
            navigateToStartPage ??= new AsyncCommand(NavigateToStartPageAsync);

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        private Task NavigateToStartPageAsync() => NavigationService.Navigate<ListOfSmapsViewModel>();

        public string? AccountEmail
        {
            get => accountEmail;
            set
            {
                // SetProperty returns true only when the value actually changed, so the dependent
                // text is re-announced only on a real change.
                if (SetProperty(ref accountEmail, value))
                    RaisePropertyChanged(nameof(GardeLorGetStartedText));
            }
        }
        
        /// <summary>
        /// AccountEmail may be null, and a change notification for this text is raised when
        /// AccountEmail changes.
        /// </summary>
        public string GardeLorGetStartedText =>
            AppResources.PurchaseSummary_GardeLorGetStartedText.FormatWith(AccountEmail);

        public override void Start() => Async.Run(InitialLoadingAsync());

        private async Task InitialLoadingAsync()
        {
            PurchaseProductInformation = await purchaseService.GetProductInformationAsync();
            // Read after the product information has been awaited. If there is no subscribed user,
            // the email becomes null.
            AccountEmail = purchaseService.SubscribedUser?.Email;
        }
    }
}
