/*
 * Shows the details of an installable smap identified by the Guid given to Prepare. Initialize
 * sets IsLoading, loads the smap from the available-smaps service and then clears IsLoading. A
 * messenger subscription made in the constructor listens for service error messages on the main
 * thread. When one arrives, it shows a connection-error alert and then closes this view.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Runtime.Services;

namespace GardeLor.App.Core.Runtime.ViewModel.SmapDetails
{
    [Service(typeof(AvailableSmapDetailViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class AvailableSmapDetailViewModel
        : BaseViewModel<Guid>, ISmapDetailsViewModel
    {
        private ISmapViewModel? smap;
        private readonly IAvailableSmapsService availableSmapsService;
        private Guid smapId;
        /// <summary>
        /// Holding the MvvmCross subscription token in a field keeps the error subscription alive
        /// for this instance's lifetime.
        /// </summary>
        private readonly MvxSubscriptionToken smapServiceErrorSubscription;
        private bool isLoading;
        private readonly IUserDialogs userDialogs;

        public AvailableSmapDetailViewModel(
            IMvxMessenger messenger,
            IAvailableSmapsService availableSmapsService,
            IUserDialogs userDialogs,
            IMvxNavigationService navigationService)
            : base(navigationService)
        {
            if (messenger is null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            if (availableSmapsService is null)
            {
                throw new ArgumentNullException(nameof(availableSmapsService));
            }

            if (userDialogs is null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            this.availableSmapsService = availableSmapsService;
            this.userDialogs = userDialogs;

            // The handler ignores the message contents, so any SmapServiceErrorMessage closes this
            // view, even one raised for a different smap.
            smapServiceErrorSubscription = messenger.SubscribeOnMainThread<SmapServiceErrorMessage>(OnSmapServiceErrorMessage);
        }

        public string Title => AppResources.SmapDetailPage_Title;

        public ISmapViewModel? Smap
        {
            get => smap;
            private set => SetProperty(ref smap, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            private set => SetProperty(ref isLoading, value);
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so smapId is set before GetSmapDetailsAsync
        /// reads it.
        /// </summary>
        public override void Prepare(Guid _smapId)
        {
            smapId = _smapId;
        }

        public override async Task Initialize()
        {
            IsLoading = true;

            await GetSmapDetailsAsync().ConfigureAwait(true);

            IsLoading = false;
        }

        private async Task GetSmapDetailsAsync()
        {
            // If the service returns null, Smap becomes null and the view is left without details.
            Smap = await availableSmapsService.GetInstallableSmapAsync(smapId).ConfigureAwait(true);
        }

        private void OnSmapServiceErrorMessage(SmapServiceErrorMessage errorMessage)
        {
            // The messenger callback is synchronous, so the alert-and-close sequence is started
            // through Shared.Async.Run instead of being awaited here.
            Shared.Async.Run(HandleConnectionErrorAsync());
        }

        private async Task HandleConnectionErrorAsync()
        {
            var alertConfig = new AlertConfig
            {
                Title = AppResources.InstallPage_ConnectionError_Title,
                Message = AppResources.InstallPage_ConnectionError_Message
            };

            // The alert is awaited, so the view closes only after the user dismisses it.
            await userDialogs.AlertAsync(alertConfig).ConfigureAwait(true);

            CloseView();
        }
    }
}
