/*
 * List of installable smaps tied to the user's account, built on AbstractSmapsListViewModel with
 * the available-smaps service. A weak subscription to the service's UserSmapsChanged event reruns
 * UpdateAsync without awaiting it. Each fetch first invalidates the service's user smap cache and
 * raises IsInitialized. Install-all navigates to the list-of-smaps page, then starts installation
 * for every listed smap with a token id and awaits them together. The command is enabled only
 * while smaps are available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel.Account;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
    [Service(typeof(IUserSmapsListViewModel), ServiceBehaviour.NewInstance)]
    public class UserSmapsListViewModel : AbstractSmapsListViewModel, IUserSmapsListViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private AsyncCommand navigateToAccountManagementCommand;
        private AsyncCommand installAllSmapsCommand;
        private readonly MvxWeakEventSubscription<IAvailableSmapsService> userSmapsChangedSubscription;

        public UserSmapsListViewModel(IMvxNavigationService navigationService, IAvailableSmapsService availableSmapsService, 
            IMvxMainThreadAsyncDispatcher dispatcher) : base(availableSmapsService, dispatcher)
        {
            // The base constructor has already received availableSmapsService and dispatcher by
            // the time these checks run.
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (availableSmapsService == null) throw new ArgumentNullException(nameof(availableSmapsService));
            if (dispatcher == null) throw new ArgumentNullException(nameof(dispatcher));

            this.navigationService = navigationService;

            userSmapsChangedSubscription =
                availableSmapsService.WeakSubscribe(nameof(IAvailableSmapsService.UserSmapsChanged), (sender,args) =>
                    Async.Run(UpdateAsync()));
        }

        public override bool IsInitialized => availableSmapsService.AreUserSmapsLoaded;

        [DependsOn(nameof(InstallableSmaps))]
        public bool IsRegistered => availableSmapsService.IsRegistered;

        [DependsOn(nameof(IsRegistered))]
        [DependsOn(nameof(IsInitialized))]
        [DependsOn(nameof(AreSmapsAvailable))]
        public bool IsRegisteredButNoSmapsAvailable => IsInitialized && IsRegistered && !AreSmapsAvailable;

        [DependsOn(nameof(AreSmapsAvailable))]
        public AsyncCommand InstallAllSmapsCommand => installAllSmapsCommand ?? (installAllSmapsCommand = new AsyncCommand(InstallAllSmapsAsync, CanExecuteInstallAllUserSmaps));

        public AsyncCommand NavigateToAccountManagementCommand =>
            navigateToAccountManagementCommand ?? (navigateToAccountManagementCommand = new AsyncCommand(NavigateToAccountManagementAsync));

        protected override Task<IReadOnlyList<IInstallableSmapViewModel>> GetInstallableSmapsAsync()
        {
            // After invalidation, AreUserSmapsLoaded can change, so IsInitialized is raised for
            // bindings before the fetch runs.
            availableSmapsService.InvalidateUserSmapCache();
            RaisePropertyChanged(() => IsInitialized);
            return availableSmapsService.GetInstallableUserSmapsAsync();
        }

        private async Task InstallAllSmapsAsync()
        {
            // Repeats the CanExecute check for callers that run the command directly.
            if (!AreSmapsAvailable)
            {
                return;
            }
            await navigationService.Navigate<ListOfSmapsViewModel>();
            // InstallableSmaps is read after navigation finishes. Smaps without a token or token
            // id are dropped by OfType<Guid>, and the remaining installs all start before being
            // awaited together.
            await InstallableSmaps
                    .Select(smap => smap.Token?.TokenId).OfType<Guid>()
                    .Select(availableSmapsService.InstallSmapAsync)
                    .WhenAll();
        }

        private bool CanExecuteInstallAllUserSmaps()
        {
            return AreSmapsAvailable;
        }

        private Task NavigateToAccountManagementAsync()
        {
            // Returns the navigation task itself, so the command completes when navigation does.
            return navigationService.Navigate<AccountManagementViewModel>();
        }
    }
}
