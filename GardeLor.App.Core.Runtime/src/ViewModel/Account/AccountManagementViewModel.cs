/*
 * Shows the accounts linked to this device as a list of item view models and lets the user link
 * another account by email. Initialize fills the list and then syncs the upload center, and the
 * AccountsChanged subscription reruns the same refresh whenever the account service reports a
 * change. Registration goes through RegisterUserCommand in this order: an offline check, an email
 * prompt loop, a duplicate check against the loaded list, then a backend call whose outcome picks
 * one of several alerts. Connectivity changes and every refresh raise IsOffline, and the hint
 * texts and the register command follow it through their DependsOn attributes.
 */
using System.Linq;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.ViewModel.Purchase;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.Account
{
    [Service(typeof(AccountManagementViewModel), ServiceBehaviour.Singleton)]
    public class AccountManagementViewModel : BaseViewModel, IContainsDependOnCollection
    {
        private readonly IAccountManagementService accountManagementService;
        /// <summary>
        /// Serializes replacement of Accounts, because refreshes can start both from Initialize and
        /// from AccountsChanged events.
        /// </summary>
        private readonly object accountsLock;
        private readonly ILogService logService;
        private readonly IConnectivity connectivity;
        private readonly ITransferManager transferManager;
        private readonly UploadCenterService uploadCenterService;
        private readonly IUserDialogs userDialogs;
        private AsyncCommand registerUserCommand;
        private AsyncCommand navigateToManageSubscriptionCommand;
        /// <summary>
        /// Keeps the weak subscription token referenced for the lifetime of the view model, so the
        /// subscription stays active and can be disposed later.
        /// </summary>
        private readonly IDisposable accountsChangedWeakSubscribe;
        private readonly IDisposable connectivityWeakSubscribe;

        public AccountManagementViewModel(
            IAccountManagementService accountManagementService,
            IUserDialogs userDialogs,
            ITransferManager transferManager,
            ILogService logService,
            IConnectivity connectivity,
            IMvxNavigationService navigationService,
            UploadCenterService uploadCenterService
        ) : base(navigationService)
        {
            // Each dependency is checked before any field is assigned, so a failing constructor
            // never subscribes to either event source.
            if (accountManagementService == null) { throw new ArgumentNullException(nameof(accountManagementService)); }
            if (userDialogs == null) { throw new ArgumentNullException(nameof(userDialogs)); }
            if (transferManager == null) { throw new ArgumentNullException(nameof(transferManager)); }
            if (logService == null) { throw new ArgumentNullException(nameof(logService)); }
            if (connectivity == null) { throw new ArgumentNullException(nameof(connectivity)); }
            if (navigationService == null) { throw new ArgumentNullException(nameof(navigationService)); }
            if (uploadCenterService == null) { throw new ArgumentNullException(nameof(uploadCenterService)); }


            accountsLock = new object();
            Accounts = new MvxObservableCollection<AccountItemViewModel>();
            // The explanation text shows at most two lines in its short form.
            ToggleText = new ToggleTextViewModel(
                AppResources.AccountManagementPage_AccountList_Explanation_Text,
                shortTextMaxLineCount: 2
            );
            this.accountManagementService = accountManagementService;
            this.userDialogs = userDialogs;
            this.transferManager = transferManager;
            this.logService = logService;
            this.connectivity = connectivity;
            this.uploadCenterService = uploadCenterService;

            // Created with this instance; the DependsOn attributes below name the source property
            // each member follows, for example NoUsersHintTitle follows IsOffline.
            DependOnCollectionAdapter = new DependOnCollectionAdapter(this);

            // Subscribes by event name to AccountsChanged and routes it to OnAccountsChanged.
            accountsChangedWeakSubscribe = accountManagementService.WeakSubscribe(nameof(IAccountManagementService.AccountsChanged), OnAccountsChanged);
            connectivityWeakSubscribe = connectivity.ConnectivityChangedWeakSubscribe(CurrentOnConnectivityChanged);
        }

        public DependOnCollectionAdapter DependOnCollectionAdapter { get; }

        /// <summary>
        /// Only IsOffline is raised here; NoUsersHintMessage, NoUsersHintTitle and
        /// RegisterUserCommand follow it through DependsOn.
        /// </summary>
        private void CurrentOnConnectivityChanged(object sender, ConnectivityChangedEventArgs connectivityChangedEventArgs)
        {
            RaisePropertyChanged(() => IsOffline);
        }

        public MvxObservableCollection<AccountItemViewModel> Accounts { get; }

        [DependsOn(nameof(Accounts))]
        public bool HasAccounts => Accounts.Count > 0;

        /// <summary>
        /// Counts as offline when either the account service is not initialized or there is no
        /// connection. For example, a connected device with an uninitialized service is still
        /// offline, which disables registration.
        /// </summary>
        public bool IsOffline => !accountManagementService.IsInitialized || !connectivity.IsConnected;

        public string LinkAccountButtonShortTitle => AppResources.Accounts_LinkAccountBtn_ShortTitle;

        public string LinkAccountButtonLongTitle => AppResources.Accounts_LinkAccountBtn_LongTitle;

        public string ManageSubscriptionsBtnTitle => AppResources.ManageSubscriptionsBtnTitle;

        [DependsOn(nameof(IsOffline))]
        public string NoUsersHintMessage => !IsOffline
            ? AppResources.AccountManagementViewModel_NoUsersHintMessage
            : AppResources.AccountManagementViewModel_OfflineHintMessage;

        [DependsOn(nameof(IsOffline))]
        public string NoUsersHintTitle => !IsOffline
            ? AppResources.AccountManagementViewModel_NoUsersHintTitle
            : AppResources.AccountManagementViewModel_OfflineHintTitle;

        [DependsOn(nameof(IsOffline))]
        public AsyncCommand RegisterUserCommand => registerUserCommand ?? (registerUserCommand = new AsyncCommand(
               RegisterUserAsync,
                               CanRegisterUser
                       ));

        public AsyncCommand NavigateToManageSubscriptionCommand => navigateToManageSubscriptionCommand ??
                                                                   (navigateToManageSubscriptionCommand = new AsyncCommand(NavigateToManageSubscriptionAsync));

        public string Title => AppResources.Accounts_PageTitle;

        public ToggleTextViewModel ToggleText { get; }

        /// <summary>
        /// Base initialization runs first, then the list is filled, then the upload center sync.
        /// The sync still runs when the account service is uninitialized and the list load returns
        /// early.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            await LoadInitialAsync();
        }

        private bool CanRegisterUser()
        {
            return !IsOffline;
        }

        private async Task LoadInitialAsync()
        {
            await UpdateAccountsForDeviceAsync();
            await uploadCenterService.SyncWithBackendAsync();
        }

        /// <summary>
        /// An event handler cannot await, so the refresh is handed to Async.Run together with a
        /// label naming its origin.
        /// </summary>
        private void OnAccountsChanged(object sender, EventArgs eventArgs)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            Async.Run(UpdateAccountsForDeviceAsync(), "OnAccountsChanged");
        }

        private Task NavigateToManageSubscriptionAsync()
        {
            return NavigationService.Navigate<PurchaseOverviewViewModel>();
        }

        /// <summary>
        /// Repeats until it has a valid address or the user gives up. Cancelling the prompt returns
        /// null. A valid entry returns an Email. An invalid entry brings up a confirm dialog: OK
        /// reopens the prompt prefilled with the rejected text, and cancel returns null. For
        /// example, entering "abc" and choosing OK shows the prompt again holding "abc".
        /// </summary>
        private async Task<Email> AskEmailAsync()
        {
            string email = null;
            while (true)
            {
                // ConfigureAwait(true) keeps the continuation on the captured context, where the
                // next dialog is shown.
                var result = await PromptEmailAsync(email).ConfigureAwait(true);

                if (!result.Ok) { return null; }
                email = result.Text;

                if (email.IsValidEmail()) { return Email.Create(email); }

                bool isUserModifyingEmail = await userDialogs.ConfirmAsync(new ConfirmConfig
                {
                    Title = AppResources.AccountManagementViewModel_InvalidEmailConfirm_Title,
                    Message = AppResources.AccountManagementViewModel_InvalidEmailConfirm_Message.FormatWith(email),
                    OkText = AppResources.AccountManagementViewModel_InvalidEmailConfirm_OkText,
                    CancelText = AppResources.AccountManagementViewModel_InvalidEmailConfirm_CancelText,
                }).ConfigureAwait(true);

                if (!isUserModifyingEmail) { return null; }
            }
        }

        private Task<PromptResult> PromptEmailAsync(string email)
        {
            var config = new PromptConfig()
            {
                Title = AppResources.AccountManagementViewModel_EmailPrompt_Title,
                Message = AppResources.AccountManagementViewModel_EmailPrompt_Message,
                Placeholder = AppResources.AccountManagementViewModel_EmailPrompt_Placeholder,
                OkText = AppResources.AccountManagementViewModel_EmailPrompt_Ok,
                CancelText = AppResources.AccountManagementViewModel_EmailPrompt_Cancel,
                InputType = InputType.Email,
                Text = email
            };
            // Re-evaluates the prompt's IsValid flag on every keystroke using the same
            // IsValidEmail check that AskEmailAsync applies after the prompt closes.
            config.OnTextChanged += x => x.IsValid = x.Value.IsValidEmail();
            return userDialogs.PromptAsync(config);
        }

        private async Task RegisterUserAsync()
        {
            // The command can be executed directly, so the offline state is checked again here
            // before any dialog opens.
            if (!CanRegisterUser()) { return; }
            var email = await AskEmailAsync().ConfigureAwait(true);
            if (email == null) { return; }

            // A duplicate is reported locally with an alert, and no backend call is made.
            if (IsEmailAlreadyRegistered(email))
            {
                await ShowDeviceAlreadyRegisteredForUserAlertAsync(email);
                return;
            }

            await RegisterUserInBackendAsync(email).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps each outcome to an alert. Success shows the success alert.
        /// RuntimeInstanceRegistrationException shows the too-many-devices alert.
        /// SmapConnectionException shows the generic failure alert without logging.
        /// BaseJalrefenException is logged and then shows the same failure alert. Any other
        /// exception type propagates to the caller.
        /// </summary>
        private async Task RegisterUserInBackendAsync(Email email)
        {
            try
            {
                await transferManager.StartRegisterUserAsync(email).ConfigureAwait(true);
                await SuccessAlertAsync(email);
            }
            catch (RuntimeInstanceRegistrationException e)
            {
                await ShowToManyDevicesRegisteredAlertAsync(email);
            }
            catch (SmapConnectionException e)
            {
                await ShowFailureAlertAsync(email);
            }
            catch (BaseJalrefenException e)
            {
                logService.Error(e);
                await ShowFailureAlertAsync(email);
            }
        }

        bool IsEmailAlreadyRegistered(Email email)
        {
            return Accounts.Any(x => String.Equals(x.Account.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// All four alert builders follow the same pattern: localized title, message formatted with
        /// the email, and OK text, shown through AlertAsync.
        /// </summary>
        Task ShowDeviceAlreadyRegisteredForUserAlertAsync(Email email)
        {
            var alertConfig = new AlertConfig
            {
                Title = AppResources.Dialog_DeviceAlreadyRegisteredForUser_Title,
                Message = AppResources.Dialog_DeviceAlreadyRegisteredForUser_Text.FormatWith(email),
                OkText = AppResources.Dialog_DeviceAlreadyRegisteredForUser_Button_Ok
            };
            return userDialogs.AlertAsync(alertConfig);
        }

        Task ShowToManyDevicesRegisteredAlertAsync(Email email)
        {
            var alertConfig = new AlertConfig
            {
                Title = AppResources.AccountManagementViewModel_RegisterFailed_ToManyRegistrations_Title,
                Message = AppResources.AccountManagementViewModel_RegisterFailed_ToManyRegistrations_Message.FormatWith(email),
                OkText = AppResources.AccountManagementViewModel_RegisterFailed_ToManyRegistrations_Ok
            };
            return userDialogs.AlertAsync(alertConfig);
        }

        Task ShowFailureAlertAsync(Email email)
        {
            var alertConfig = new AlertConfig
            {
                Title = AppResources.AccountManagementViewModel_RegisterFailed_Title,
                Message = AppResources.AccountManagementViewModel_RegisterFailed_Message.FormatWith(email),
                OkText = AppResources.AccountManagementViewModel_RegisterFailed_Ok
            };
            return userDialogs.AlertAsync(alertConfig);
        }

        Task SuccessAlertAsync(Email email)
        {
            var alertConfig = new AlertConfig
            {
                Title = AppResources.AccountManagementViewModel_RegisterSuccessful_Title,
                Message = AppResources.AccountManagementViewModel_RegisterSuccessful_Message.FormatWith(email),
                OkText = AppResources.AccountManagementViewModel_RegisterSuccessful_Ok
            };
            return userDialogs.AlertAsync(alertConfig);
        }

        /// <summary>
        /// Returns early when the service is not initialized, leaving the current list untouched
        /// and sending no notifications. Otherwise it builds one item per account ID, replaces the
        /// whole list under the lock, and then raises HasAccounts and IsOffline.
        /// </summary>
        private async Task UpdateAccountsForDeviceAsync()
        {
            if (!accountManagementService.IsInitialized) { return; }

            // Select is lazy, so the item view models are actually created while ReplaceWith
            // enumerates them inside the lock.
            var accounts = accountManagementService.GetAccountIDsForDevice()
                                                    .Select(a => new AccountItemViewModel(a, accountManagementService));

            lock (accountsLock)
            {
                Accounts.ReplaceWith(accounts);
            }

            await RaisePropertyChanged(() => HasAccounts).ConfigureAwait(false);
            // IsOffline is raised as well because IsInitialized may have changed since the last
            // notification, and connectivity events alone would not report that.
            await RaisePropertyChanged(() => IsOffline).ConfigureAwait(false);
        }
    }
}
