/*
 * Install page: Initialize loads the user and demo smap lists in parallel, and connectivity
 * changes clear or reload them. The QR command scans for an install or store-device link on the
 * configured backend host and checks that the text is an absolute URI. It then closes the page and
 * hands the URI to the platform link handler. Smap service error messages are received on the main
 * thread, show a connection-error alert and then close the view.
 */
using System;
using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel.Account;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
    [Service(typeof(InstallationViewModel), ServiceBehaviour.NewInstance)]
    public class InstallationViewModel : BaseViewModel, IContainsDependOnCollection
    {
        private readonly IBarcodeScannerService barcodeScannerService;
        private readonly IConnectivity connectivity;
        private readonly IPlatformLinkHandler platformLinkHandler;
        private readonly IUserDialogs userDialogs;
        private readonly IAppConfiguration config;
        private AsyncCommand scanQRCommand;
        /// <summary>
        /// Holding the token keeps the messenger subscription alive for as long as this instance
        /// exists.
        /// </summary>
        private readonly MvxSubscriptionToken errorMessageSubscriptionToken;
        private IDisposable weakSubscriptionForConnectivityChanged;

        public InstallationViewModel(IMvxNavigationService navigationService, IMvxMessenger messenger,
            IUserDialogs userDialogs, IBarcodeScannerService barcodeScannerService, 
            IPlatformLinkHandler platformLinkHandler, IConnectivity connectivity, IUserSmapsListViewModel userSmapsList, 
            IDemoSmapsListViewModel demoSmapsList, IAppConfiguration config) : base(navigationService)
        {
            // Every dependency is checked; config is checked where it is assigned below.
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (messenger == null) throw new ArgumentNullException(nameof(messenger));
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (barcodeScannerService == null) throw new ArgumentNullException(nameof(barcodeScannerService));
            if (platformLinkHandler == null) throw new ArgumentNullException(nameof(platformLinkHandler));
            if (connectivity == null) throw new ArgumentNullException(nameof(connectivity));
            if (userSmapsList == null) throw new ArgumentNullException(nameof(userSmapsList));
            if (demoSmapsList == null) throw new ArgumentNullException(nameof(demoSmapsList));

            this.userDialogs = userDialogs;
            this.barcodeScannerService = barcodeScannerService;
            this.platformLinkHandler = platformLinkHandler;
            this.connectivity = connectivity;
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            UserSmapsList = userSmapsList;
            DemoSmapsList = demoSmapsList;

            DependOnCollectionAdapter = new DependOnCollectionAdapter(this);

            weakSubscriptionForConnectivityChanged =
                this.connectivity.ConnectivityChangedWeakSubscribe(OnConnectivityChanged);

            errorMessageSubscriptionToken =
                messenger.SubscribeOnMainThread<SmapServiceErrorMessage>(OnSmapServiceErrorMessage);
        }

        public string Title => AppResources.InstallPage_Header;
        /// <summary>
        /// Kept current for bindings by OnConnectivityChanged, which raises its change.
        /// </summary>
        public bool IsOffline => !connectivity.IsConnected;

        public DependOnCollectionAdapter DependOnCollectionAdapter { get; }

        public IUserSmapsListViewModel UserSmapsList { get; }
        public IDemoSmapsListViewModel DemoSmapsList { get; }

        public AsyncCommand ScanQRCommand => scanQRCommand ?? (scanQRCommand = new AsyncCommand(ScanQrCodeAsync));

        public async Task HandleScannedQrCodeAsync(string result)
        {
            // Null throws. A string that is not an absolute URI shows an alert and leaves the page
            // open.
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }
            if (!Uri.TryCreate(result, UriKind.Absolute, out var uri))
            {
                await userDialogs.AlertAsync(AppResources.Dialog_QRCode_Invalid_Text,
                    AppResources.Dialog_QRCode_Invalid_Title).ConfigureAwait(false);
                return;
            }

            // The page closes before the link handler runs. ConfigureAwait(true) keeps the next
            // call on the captured context.
            await NavigationService.Close(this).ConfigureAwait(true);
            await platformLinkHandler.TryExecuteUriAsync(uri).ConfigureAwait(false);
        }

        #region Load / Unload

        public override Task Initialize()
        {
            return LoadAvailableSmapsAsync();
        }

        private Task LoadAvailableSmapsAsync()
        {
            // Both updates start before anything is awaited, so they run concurrently; the
            // combined task faults if either one fails.
            var userSmapsTask = UserSmapsList.UpdateAsync();
            var demoSmapsTask = DemoSmapsList.UpdateAsync();
            return Task.WhenAll(userSmapsTask, demoSmapsTask);
        }
        private Task UnloadAvailableSmapsAsync()
        {
            var userSmapsTask = UserSmapsList.ClearAsync();
            var demoSmapsTask = DemoSmapsList.ClearAsync();
            return Task.WhenAll(userSmapsTask, demoSmapsTask);
        }
        #endregion

        private async Task ScanQrCodeAsync()
        {
            var pattern = AppResources.InstallPage_ScanInstallQrCode_Text;

            // The scanner is given a pattern for install and store device links on the configured
            // backend (the only host the link handler accepts); a cancelled scan yields null and does nothing.
            var qrCodeResult = await barcodeScannerService.ScanTextAsync(pattern,
                Regex.Escape(new Uri(config.BackendApiEndpoint).GetLeftPart(UriPartial.Authority)) + "/(Install|Portal/StoreDevice)/", true, true).ConfigureAwait(true);
            if (qrCodeResult == null)
                return;

            // The scanned text still goes through the absolute-URI check before any navigation.
            await HandleScannedQrCodeAsync(qrCodeResult).ConfigureAwait(false);
        }

        private void OnSmapServiceErrorMessage(SmapServiceErrorMessage errorMessage)
        {
            // The message content is not used; the handling runs without being awaited.
            Async.Run(HandleConnectionErrorAsync());
        }

        private async Task HandleConnectionErrorAsync()
        {
            var alertConfig = new AlertConfig
            { Title = AppResources.InstallPage_ConnectionError_Title, Message = AppResources.InstallPage_ConnectionError_Message };
            await userDialogs.AlertAsync(alertConfig);
            // The view closes only after the alert task completes.
            CloseView();
        }

        private void OnConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs eventArgs)
        {
            // IsOffline is refreshed first. Going offline clears both lists, and coming back
            // online reloads them through the same path as Initialize.
            RaisePropertyChanged(() => IsOffline);
            if (!eventArgs.IsConnected)
            {
                Async.Run(UnloadAvailableSmapsAsync());
            }
            else
            {
                Async.Run(LoadAvailableSmapsAsync());
            }
        }
    }
}
