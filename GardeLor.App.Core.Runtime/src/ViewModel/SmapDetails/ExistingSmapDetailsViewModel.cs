/*
 * Shows details for a smap already on the device, whose token id arrives in Prepare through a
 * SmapNavigationObject. Initialize runs the base initialization and then loads the smap view model
 * from the cache while IsLoading is true. A missing token id or a SmapReadException while loading
 * is logged, shown in an alert and closes this view. Only when the loaded smap is a preview is a
 * command created to open the preview detail view; otherwise OpenPreviewDetailCommand stays null.
 * InitializeMenuAsync navigates to the smap menu for the same token.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.ViewModel.PreviewMode;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Runtime.ViewModel.SmapDetails;

namespace GardeLor.App.Core.Runtime.ViewModel.SmapDetails
{
    [Service(typeof(ExistingSmapDetailsViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class ExistingSmapDetailsViewModel :
        BaseViewModel<SmapNavigationObject>, ISmapDetailsViewModel, IHaveSmapMenuViewModel
    {
        private readonly ILogService logService;
        private readonly IExistingSmapViewModelCache smapViewModelCache;
        private readonly IUserDialogs userDialogs;
        private bool isLoading;
        private ISmapViewModel? smap;
        private AdvancedAsyncCommand? openPreviewDetailCommand;

        public ExistingSmapDetailsViewModel(
            IMvxNavigationService navigationService,
            IExistingSmapViewModelCache smapViewModelCache,
            ILogService logService,
            IUserDialogs userDialogs)
            : base(navigationService)
        {
            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (smapViewModelCache is null)
            {
                throw new ArgumentNullException(nameof(smapViewModelCache));
            }

            if (logService is null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (userDialogs is null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            this.smapViewModelCache = smapViewModelCache;
            this.logService = logService;
            this.userDialogs = userDialogs;
        }

        public string Title => AppResources.SmapDetailPage_Title;

        /// <summary>
        /// This is null until Prepare sets it, and both InitializeMenuAsync and LoadSmapAsync check
        /// it before use.
        /// </summary>
        public Guid? SmapTokenId { get; set; }

        public bool IsLoading
        {
            get => isLoading;
            private set => SetProperty(ref isLoading, value);
        }

        public ISmapViewModel? Smap
        {
            get => smap;
            private set => SetProperty(ref smap, value);
        }

        public override void Prepare(SmapNavigationObject navObject)
        {
            if (navObject is null)
            {
                throw new ArgumentNullException(nameof(navObject));
            }

            SmapTokenId = navObject.TokenId;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await LoadSmapAsync();
        }

        public async Task InitializeMenuAsync()
        {
            // Without a token id there is no menu to open, so the call just returns.
            if (!SmapTokenId.HasValue)
            {
                return;
            }

            // A fresh navigation object carries only the token id to the menu view model.
            var smapNavigationObject = new SmapNavigationObject { TokenId = SmapTokenId.Value };

            await NavigationService.Navigate<SmapMenuViewModel, SmapNavigationObject>(
                smapNavigationObject);
        }

        public AdvancedAsyncCommand? OpenPreviewDetailCommand
        {
            get => openPreviewDetailCommand;
            // The setter raises a change notification, so a view bound before loading finishes
            // picks up the command once it is created.
            private set => SetProperty(ref openPreviewDetailCommand, value);
        }

        private async Task HandleLoadErrorAsync(Exception ex)
        {
            logService.Error(ex);

            // The alert is awaited before closing, so the user sees the failure message while this
            // view is still shown.
            await userDialogs.AlertAsync(Messages.SmapLoadFailed);
            await NavigationService.Close(this);
        }

        private async Task LoadSmapAsync()
        {
            IsLoading = true;

            try
            {
                if (!SmapTokenId.HasValue)
                {
                    // A missing token is reported as a SmapReadException so it goes through the
                    // same catch, log, alert and close path as a cache read failure.
                    throw new SmapReadException(AppResources.Error_LoadSmapPage_ParameterMissing
                        .FormatWith(nameof(SmapStartViewModel)));
                }

                // Only SmapReadException is caught below; any other exception from the cache
                // propagates out of Initialize after the finally block has reset IsLoading.
                var smapDetailsViewModel = await smapViewModelCache.GetAsync(SmapTokenId.Value);

                Smap = smapDetailsViewModel;

                if (!Smap.IsPreview)
                {
                    // Returning early from a non-preview smap still runs the finally block, so
                    // IsLoading is cleared on this path too.
                    return;
                }

                OpenPreviewDetailCommand = new AdvancedAsyncCommand(
                    AppResources.SmapDetailPage_OpenPreviewDetailsButton_Label,
                    OpenPreviewDetailAsync);
            }
            catch (SmapReadException ex)
            {
                await HandleLoadErrorAsync(ex);
            }
            finally
            {
                // On the error path this runs only after HandleLoadErrorAsync has finished showing
                // the alert and closing the view.
                IsLoading = false;
            }
        }

        private Task OpenPreviewDetailAsync()
        {
            // The preview detail view is opened without a parameter, so it does not receive this
            // smap's token id.
            return NavigationService.Navigate<PreviewModeDetailViewModel>();
        }
    }
}
