/*
 * Purchasing screen where the user picks one of the device's linked accounts and buys a
 * subscription for it. Start fills Accounts, selects the first entry and loads the product
 * information. Each AccountsChanged event from the account service refills the list and resets the
 * selection. The buy command needs the device to be online and an account to be selected. It
 * refuses accounts that already have a subscription, shows a loading indicator while buying, opens
 * the summary on success and maps failures to alerts through ShowFailureAlertAsync.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Model.Subscription;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel.Account;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.Purchase
{
    [Service(typeof(PurchasingViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class PurchasingViewModel : AbstractPurchaseViewModel, IContainsDependOnCollection
    {
        private readonly IAccountManagementService accountManagementService;
        private readonly ILogService logService;
        private readonly IUserDialogs userDialogs;

        private AsyncCommand? buySubscriptionCommand;
        /// <summary>
        /// Weak subscription to the account service's AccountsChanged event, kept in a field so it
        /// stays referenced.
        /// </summary>
        private MvxWeakEventSubscription<IAccountManagementService>? accountsChangedSubscription;
        private PurchaseProductInformation? purchaseProductInformation;
        private UserLink? selectedUser;
        private AsyncCommand? connectAccountCommand;

        public PurchasingViewModel(
            ILogService logService,
            IUserDialogs userDialogs,
            IConnectivity connectivity,
            IAccountManagementService accountManagementService,
            PurchaseService purchaseService,
            IMvxNavigationService navigationService) 
            : base(connectivity, purchaseService, navigationService)
        {
            logService.ThrowIfNull(nameof(logService));
            userDialogs.ThrowIfNull(nameof(userDialogs));
            connectivity.ThrowIfNull(nameof(connectivity));
            accountManagementService.ThrowIfNull(nameof(accountManagementService));
            purchaseService.ThrowIfNull(nameof(purchaseService));
            navigationService.ThrowIfNull(nameof(navigationService));

            Accounts = new MvxObservableCollection<UserLink>();
            this.accountManagementService = accountManagementService;
            // The adapter is built around this instance and exposed through
            // IContainsDependOnCollection.
            DependOnCollectionAdapter = new DependOnCollectionAdapter(this);

            this.logService = logService;
            this.userDialogs = userDialogs;
            accountsChangedSubscription = this.accountManagementService
                .WeakSubscribe(nameof(IAccountManagementService.AccountsChanged), OnAccountsChanged);
        }

        public override void Start() => Async.Run(InitLoadingAsync());

        private async Task InitLoadingAsync()
        {
            UpdateAccountsForDevice();

            // With ConfigureAwait(false), the continuation, including the assignment below and its
            // change notification, need not resume on the caller's context.
            var productInformation = await purchaseService
                .GetProductInformationAsync()
                .ConfigureAwait(false);

            PurchaseProductInformation = productInformation;
        }

        /// <summary>
        /// CanExecute reads CanBuySubscription, so the button follows both connectivity and the
        /// selection.
        /// </summary>
        [DependsOn(nameof(IsOffline))]
        [DependsOn(nameof(SelectedUser))]
        public AsyncCommand BuySubscriptionCommand =>
            buySubscriptionCommand ??= new AsyncCommand(BuySubscriptionAsync, () => CanBuySubscription);

        public AsyncCommand ConnectAccountCommand =>
            connectAccountCommand ??= new AsyncCommand(ConnectAccountAsync);

        private Task ConnectAccountAsync() => NavigationService.Navigate<AccountManagementViewModel>();

        public UserLink? SelectedUser
        {
            get => selectedUser;
            set => SetProperty(ref selectedUser, value);
        }
        
        public MvxObservableCollection<UserLink> Accounts { get; }
        
        /// <summary>
        /// Marked as depending on the Accounts collection. It is true when at least one account is
        /// present.
        /// </summary>
        [DependsOn(nameof(Accounts))]
        public bool HasAccounts => Accounts.Any();

        public PurchaseProductInformation? PurchaseProductInformation
        {
            get => purchaseProductInformation;
            set => SetProperty(ref purchaseProductInformation, value);
        }

        private void UpdateAccountsForDevice()
        {
            // If the service is not initialized yet, the list is left untouched. A later
            // AccountsChanged event fills it.
            if (!accountManagementService.IsInitialized)
            {
                return;
            }
            
            var accounts = accountManagementService.GetAccountIDsForDevice();
            
            // The list contents are replaced wholesale and the selection jumps to the first
            // account. An empty list sets SelectedUser to null, which disables buying.
            Accounts.ReplaceWith(accounts);
            SelectedUser = Accounts.FirstOrDefault();
        }

        private void OnAccountsChanged(object? sender, EventArgs eventArgs)
        {
            UpdateAccountsForDevice();
        }

        /// <summary>
        /// MemberNotNullWhen tells the compiler that SelectedUser is non-null when this returns
        /// true, which is why BuySubscriptionAsync reads it without a null check.
        /// </summary>
        [DependsOn(nameof(IsOffline))]
        [DependsOn(nameof(SelectedUser))]
        [MemberNotNullWhen(true, nameof(SelectedUser))]
        public bool CanBuySubscription => !IsOffline && SelectedUser != null;

        private async Task BuySubscriptionAsync()
        {
            // The guard is repeated here because the method can run even when the command's
            // CanExecute is not consulted.
            if (!CanBuySubscription)
            {
                return;
            }

            var userWithoutSubscription = SelectedUser;
            // An account that already has a subscription gets an alert naming its email, and no
            // purchase is attempted.
            if (userWithoutSubscription.HasSubscription)
            {
                var alertConfig = new AlertConfig
                {
                    Title = AppResources.Purchasing_HasSubscriptionDialog_Title,
                    Message = AppResources.Purchasing_HasSubscriptionDialog_Message.FormatWith(userWithoutSubscription.Email)
                };
                    
                await userDialogs.AlertAsync(alertConfig).ConfigureAwait(false);
                
                return;
            }

            try
            {
                // The inner finally hides the indicator before navigating or before any catch
                // block shows an alert.
                userDialogs.ShowLoading(string.Empty);
                try
                {
                    await purchaseService
                        .BuyAndCreateSubscriptionAsync(userWithoutSubscription)
                        .ConfigureAwait(false);
                }
                finally
                {
                    userDialogs.HideLoading();
                }


                // Navigation happens only when the purchase call finished without throwing.
                await NavigationService.Navigate<PurchaseSummeryViewModel>().ConfigureAwait(false);
            }
            catch (PurchaseTransactionException purchaseTransactionException)
            {
                // A purchase cancelled by the user ends silently.
                if (!purchaseTransactionException.IsUserCancelled)
                {
                    await ShowFailureAlertAsync(purchaseTransactionException).ConfigureAwait(false);
                }
            }
            catch (SmapConnectionException smapConnectionException)
            {
                await ShowFailureAlertAsync(smapConnectionException).ConfigureAwait(false);
            }
            catch (BaseJalrefenException baseSmapException)
            {
                // Only this catch logs the exception. Exception types not listed here propagate.
                logService.Error(baseSmapException);
                
                await ShowFailureAlertAsync(baseSmapException).ConfigureAwait(false);
            }
        }

        private Task ShowFailureAlertAsync(Exception ex)
        {
            // The exception type picks the title and message. A PurchaseTransactionException uses
            // its own localized description, and a SmapConnectionException gets the connection
            // error texts. Any other exception falls back to the generic title with the
            // unknown-error message.
            var (title, message) = ex switch
            {
                PurchaseTransactionException purchaseTransactionException =>
                    (AppResources.Purchasing_ErrorDialog_Title, purchaseTransactionException.LocalizedDescription),
                SmapConnectionException _ =>
                    (AppResources.Purchasing_ConnectionErrorDialog_Title, AppResources.Purchasing_ConnectionErrorDialog_Message),
                _ =>
                    (AppResources.Purchasing_ErrorDialog_Title, AppResources.Purchasing_UnknownErrorDialog_Message)
            };
            
            var failureConfig = new AlertConfig
            {
                Title = title,
                Message = message
            };
                
            return userDialogs.AlertAsync(failureConfig);
        }

        /// <summary>
        /// Created once in the constructor for this view model.
        /// </summary>
        public DependOnCollectionAdapter DependOnCollectionAdapter { get; }
    }
}
