/*
 * View model for the list of smaps. It loads every smap info from the service, drops deleted ones,
 * sorts them by app name and then by preview flag, and wraps each one through the factory into the
 * observable collection the view binds to. After that first load it keeps the list current from
 * messenger events on the main thread: a SmapInfoMessage re-fetches one info and adds, updates or
 * removes its item, and a JobChangeMessage toggles the general progress flag. It also shows the
 * active system messages once loading ends, and sends item clicks to a delete, retry, alert or
 * open path depending on the item's error flags.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using NodaTime;
using RuntimeNullables;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.ReleaseAnnouncements;
using GardeLor.App.Core.Runtime.ViewModel.Account;
using GardeLor.App.Core.Runtime.ViewModel.Installation;
using GardeLor.App.Core.Runtime.ViewModel.Purchase;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Services.Queue;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    [Service(typeof(ListOfSmapsViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class ListOfSmapsViewModel : BaseViewModel, IContainsDependOnCollection
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of this view model. It guards the
        /// whole-list replace in LoadSmapInfosAsync and the per-item changes in
        /// UpdateSmapInfoAsync, so a message-driven update cannot interleave with a reload.
        /// </summary>
        private static readonly object smapInfoLockObject = new object();

        /// <summary>
        /// Command fields like this one start null and are created on first read by their
        /// properties through the ?? pattern, then reused.
        /// </summary>
        private AsyncCommand navigateToAboutCommand;
        private AsyncCommand navigateToManageSubscriptionCommand;

        private readonly UploadCenterService              uploadCenterService;
        private readonly ISystemMessageService            systemMessageService;
        private readonly IMvxMessenger                    messenger;
        private readonly IPlatformLinkHandler             platformLinkHandler;
        private readonly ISmapInfoService                 smapInfoService;
        private readonly ISmapInstallService              smapInstallService;
        private readonly SmapInfoViewModel.Factory        smapInfoFactory;
        private readonly IRecordEntryService              recordEntryService;
        private readonly IReleaseAnnouncementsPresenter   releaseAnnouncementsPresenter;
        private readonly IClock                           clock;
        private          AsyncCommand<SmapInfoViewModel>  deleteSmapCommand;
        private          AsyncCommand<SmapInfoViewModel>  handleSmapClickCommand;
        private          AsyncCommand                     updateCommand;
        private          AsyncCommand                     navigateToInstallationCommand;
        private          AsyncCommand                     navigateToAccountManagementCommand;
        /// <summary>
        /// Starts true from the constructor, so the view shows loading before Initialize has even
        /// started the first load.
        /// </summary>
        private          bool                             isLoadingApps;
        /// <summary>
        /// Keeping both tokens in fields keeps the subscriptions alive, since MvvmCross messenger
        /// subscriptions are weak by default and end once their token is collected.
        /// </summary>
        private          MvxSubscriptionToken             smapInfoMsgToken;
        private          MvxSubscriptionToken             jobStatusMsgToken;
        private readonly IUserDialogs                     userDialogs;
        /// <summary>
        /// Driven only by JobStatusChanged, from the state of the runtime sync job.
        /// </summary>
        private          bool                             showProgressIndependentOfSmap;
        /// <summary>
        /// Emptied in ViewAppeared each time the list is shown again.
        /// </summary>
        private readonly IExistingSmapViewModelCache      smapViewModelCache;

        public DependOnCollectionAdapter DependOnCollectionAdapter { get; }

        public ListOfSmapsViewModel(ISmapInfoService               smapInfoService,
                                    ISmapInstallService            smapInstallService,
                                    IMvxMessenger                  messenger,
                                    IPlatformLinkHandler           platformLinkHandler,
                                    IUserDialogs                   userDialogs,
                                    UploadCenterService            uploadCenterService,
                                    ISystemMessageService          systemMessageService,
                                    IExistingSmapViewModelCache    smapViewModelCache,
                                    IMvxNavigationService          navigationService,
                                    SmapInfoViewModel.Factory      smapInfoFactory,
                                    IRecordEntryService            recordEntryService,
                                    IReleaseAnnouncementsPresenter releaseAnnouncementsPresenter,
                                    IClock                         clock) : base(navigationService)
        {
            if (smapInfoService         == null) ThrowHelpers.ThrowArgumentNull(nameof(smapInfoService));
            if (smapInstallService      == null) ThrowHelpers.ThrowArgumentNull(nameof(smapInstallService));
            if (messenger               == null) ThrowHelpers.ThrowArgumentNull(nameof(messenger));
            if (platformLinkHandler     == null) ThrowHelpers.ThrowArgumentNull(nameof(platformLinkHandler));
            if (userDialogs             == null) ThrowHelpers.ThrowArgumentNull(nameof(userDialogs));
            if (uploadCenterService     == null) ThrowHelpers.ThrowArgumentNull(nameof(uploadCenterService));
            if (systemMessageService    == null) ThrowHelpers.ThrowArgumentNull(nameof(systemMessageService));
            if (smapViewModelCache      == null) ThrowHelpers.ThrowArgumentNull(nameof(smapViewModelCache));
            if (navigationService       == null) ThrowHelpers.ThrowArgumentNull(nameof(navigationService));
            if (smapInfoFactory         == null) ThrowHelpers.ThrowArgumentNull(nameof(smapInfoFactory));
            if (recordEntryService      == null) ThrowHelpers.ThrowArgumentNull(nameof(recordEntryService));
            if (releaseAnnouncementsPresenter    == null) ThrowHelpers.ThrowArgumentNull(nameof(releaseAnnouncementsPresenter));
            if (clock                   == null) ThrowHelpers.ThrowArgumentNull(nameof(clock));

            // Set before any data arrives, so a binding made right after construction already sees
            // the loading state.
            isLoadingApps = true;
            SmapInfos = new MvxObservableCollection<SmapInfoViewModel>();

            this.smapInfoService      = smapInfoService;
            this.smapInstallService   = smapInstallService;
            this.messenger            = messenger;
            this.platformLinkHandler  = platformLinkHandler;
            this.userDialogs          = userDialogs;
            this.DependOnCollectionAdapter = new DependOnCollectionAdapter(this);

            // The handler is async, so Async.Run starts it from the synchronous messenger callback
            // without blocking the main thread.
            smapInfoMsgToken = messenger.SubscribeOnMainThread<SmapInfoMessage>(msg => Async.Run(SmapInfoMsgReceivedAsync(msg)));

            // Handled synchronously because it only sets a flag.
            jobStatusMsgToken = messenger.SubscribeOnMainThread<JobChangeMessage>(JobStatusChanged);

            // IsHandlingUri reads the handler directly and has no backing field, so this event is
            // the only thing that tells the view it changed.
            this.platformLinkHandler.IsInstallationInProgressChanged += PlatformLinkHandler_IsInstallationInProgressChanged;

            this.uploadCenterService   = uploadCenterService;
            this.systemMessageService  = systemMessageService;
            this.smapViewModelCache    = smapViewModelCache;
            this.smapInfoFactory       = smapInfoFactory;
            this.recordEntryService    = recordEntryService;
            this.releaseAnnouncementsPresenter = releaseAnnouncementsPresenter;
            this.clock                 = clock;
        }

        /// <summary>
        /// Raises change for IsHandlingUri and for HasSmapInfosOrIsInstalling, which is derived
        /// from it. It also re-evaluates NavigateToInstallationCommand, whose can-execute is
        /// !IsHandlingUri. Without these calls, the view and the button state would keep stale
        /// values.
        /// </summary>
        private void PlatformLinkHandler_IsInstallationInProgressChanged()
        {
            RaisePropertyChanged(() => IsHandlingUri);
            RaisePropertyChanged(() => HasSmapInfosOrIsInstalling);
            NavigateToInstallationCommand.RaiseCanExecuteChanged();
        }

        public string ManageSubscriptionsBtnTitle => AppResources.ManageSubscriptionsBtnTitle;

        public string Title => AppResources.ListOfSmaps_Title;

        public string SettingsText => AppResources.ListOfSmaps_SettingsButton_Text;

        public string RefreshText => AppResources.ListOfSmaps_RefreshButton_Text;

        public AsyncCommand NavigateToAboutCommand => navigateToAboutCommand ?? (navigateToAboutCommand = new AsyncCommand(NavigateToAboutAsync));

        public AsyncCommand NavigateToManageSubscriptionCommand => navigateToManageSubscriptionCommand ?? (navigateToManageSubscriptionCommand = new AsyncCommand(NavigateToManageSubscriptionAsync));

        public MvxObservableCollection<SmapInfoViewModel> SmapInfos { get; }

        [DependsOn(nameof(SmapInfos))]
        [DependsOn(nameof(IsHandlingUri))]
        public bool HasSmapInfosOrIsInstalling => SmapInfos.Any() || IsHandlingUri;

        public AsyncCommand UpdateCommand => updateCommand ?? (updateCommand = new AsyncCommand(UpdateAsync));

        [DependsOn(nameof(IsHandlingUri))]
        public AsyncCommand NavigateToInstallationCommand => navigateToInstallationCommand ?? (navigateToInstallationCommand = new AsyncCommand(NavigateToInstallationAsync, () => !IsHandlingUri));

        private Task NavigateToInstallationAsync() => NavigationService.Navigate<InstallationViewModel>();

        public AsyncCommand NavigateToAccountManagementCommand => navigateToAccountManagementCommand ?? (navigateToAccountManagementCommand = new AsyncCommand(NavigateToAccountManagementAsync));

        /// <summary>
        /// The can-execute rule blocks items that are installing; HandleSmapClickAsync checks it
        /// again before acting.
        /// </summary>
        public AsyncCommand<SmapInfoViewModel> HandleSmapClickCommand => handleSmapClickCommand ?? (handleSmapClickCommand = new AsyncCommand<SmapInfoViewModel>(HandleSmapClickAsync, CanExecuteHandleSmapClick));

        public AsyncCommand<SmapInfoViewModel> DeleteSmapCommand => deleteSmapCommand ?? (deleteSmapCommand = new AsyncCommand<SmapInfoViewModel>(DeleteSmapAsync));

        public bool IsHandlingUri => platformLinkHandler.IsInstallationInProgress;

        public bool ShowProgressIndependentOfSmap
        {
            get => showProgressIndependentOfSmap;
            set => SetProperty(ref showProgressIndependentOfSmap, value);
        }

        public bool IsLoadingApps
        {
            get => isLoadingApps;
            // Private setter: only LoadSmapInfosAsync toggles it.
            private set => SetProperty(ref isLoadingApps, value);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Started without awaiting, so Initialize returns at once while the list loads;
            // IsLoadingApps covers the gap in the view.
            Async.Run(LoadSmapInfosAsync);
        }

        public override void ViewAppeared()
        {
            // Runs on every appearance, not only the first. It unloads the cached smap view model
            // and shows release announcements; both run fire-and-forget.
            Async.Run(UnloadSmapAsync());

            Async.Run(releaseAnnouncementsPresenter.ShowAsync);
        }

        /// <summary>
        /// Calls GetLocalOnlyEntriesAsync once per listed token and waits for all the calls; the
        /// returned entries are not used here.
        /// </summary>
        private Task InitLocalEntryCachesAsync() => SmapInfos
                                                   .Select(sI => recordEntryService.GetLocalOnlyEntriesAsync(sI.TokenId))
                                                   .ToList()
                                                   .WhenAll();

        private Task UnloadSmapAsync() => smapViewModelCache.UnloadCached();

        private Task NavigateToAboutAsync() => NavigationService.Navigate<AboutViewModel>();

        private Task NavigateToManageSubscriptionAsync() => NavigationService.Navigate<PurchaseOverviewViewModel>();

        /// <summary>
        /// Order matters: replace the list, fill local entry caches, clear the loading flag, then
        /// show system messages one at a time, each dialog awaited before the next.
        /// </summary>
        private async Task LoadSmapInfosAsync()
        {
            IsLoadingApps       = true;
            var smapInfos       = await smapInfoService.GetAllAsync();
            // The query is deferred, so the factory runs only when ReplaceWith enumerates it
            // inside the lock. Sort example: "B", "A" (preview) and "A" (not preview) become A
            // (not preview), A (preview), B, since false sorts before true.
            var smapInfoModels = smapInfos.Where(info => !info.IsDeleted)
                            .OrderBy(info => info.AppName)
                            .ThenBy(info => info.IsPreview)
                            .Select(info => smapInfoFactory(info));

            // We need to do this synchronous to avoid any race conditions!
            using (await CriticalSection.CreateAsync(smapInfoLockObject))
                lock (smapInfoLockObject)
                    SmapInfos.ReplaceWith(smapInfoModels);

            // Runs after the replace so it covers the new list, and before IsLoadingApps is
            // cleared so the loading state lasts until the caches are ready.
            await InitLocalEntryCachesAsync();

            IsLoadingApps    = false;

            var messages = await systemMessageService.GetActiveMessagesAsync();

            foreach (var activeMessage in messages)
            {
                // Read per message because earlier dialogs may wait on the user for a long time.
                var now = clock.Now();

                // The window is inclusive: a message shows when ShowFrom <= now <= ShowTo. Skipped
                // messages are not marked as seen.
                if (now < activeMessage.ShowFrom || activeMessage.ShowTo < now)
                    // Do not show, because out of time bounds!
                    continue;

                // A non-ignorable message gets a plain alert. An ignorable one gets a confirm
                // whose cancel button means "not again"; choosing it hides the message.
                if (!activeMessage.IsIgnorable)
                {
                    await userDialogs.AlertAsync(new AlertConfig
                    {
                        Title      = activeMessage.Title,
                        Message    = activeMessage.Content,
                    });
                }
                else
                {
                    if (!await userDialogs.ConfirmAsync(new ConfirmConfig
                    {
                        Title      = activeMessage.Title,
                        Message    = activeMessage.Content,
                        CancelText = AppResources.ListOfSmapsViewModel_SystemMessageDialog_NotAgain
                    }))
                    {
                        await systemMessageService.HideMessageAsync(activeMessage.MessageId);
                    }
                }

                // Reached for every message that was shown, of either kind, after its dialog
                // closes.
                await systemMessageService.SetMessageSeenAsync(activeMessage.MessageId);
            }
        }

        /// <summary>
        /// A null info is ignored. A deleted info removes the item with the same TokenId. An
        /// existing item is updated in place. An unknown one is added, and
        /// ListOfSmapsChangedMessage is published only in that add case.
        /// </summary>
        private async Task UpdateSmapInfoAsync(SmapInfo smapInfo)
        {
            if (smapInfo == null)
                return;

            using (await CriticalSection.CreateAsync(smapInfoLockObject))
            {
                Func<SmapInfoViewModel, bool> predicate = item => item.TokenId == smapInfo.TokenId;
                if (smapInfo.IsDeleted)
                {
                    // Returns before the re-sort, because a removal does not change the order of
                    // the remaining items.
                    SmapInfos.RemoveItem(predicate);
                    return;
                }
                else
                    lock (smapInfoLockObject)
                    {
                        // SingleOrDefault throws if two items share a TokenId, so the list must
                        // hold at most one item per token.
                        var existingItem = SmapInfos.SingleOrDefault(predicate);
                        if (existingItem != null)
                            existingItem.Update(smapInfo);
                        else
                        {
                            SmapInfos.Add(smapInfoFactory(smapInfo));
                            messenger.Publish(new ListOfSmapsChangedMessage(this));
                        }
                    }

                // Re-sorted by AppName then IsPreview, the same order as the first load, because
                // an update may change either key and an add appends at the end.
                SmapInfos.Sort(item => item.AppName, item => item.IsPreview);
            }
        }

        /// <summary>
        /// Only starts a backend sync; the list is not reloaded here.
        /// </summary>
        private Task UpdateAsync() => uploadCenterService.SyncWithBackendAsync();

        private Task NavigateToAccountManagementAsync() => NavigationService.Navigate<AccountManagementViewModel>();

        /// <summary>
        /// Delegates to the item's own delete command, so the delete logic lives in
        /// SmapInfoViewModel.
        /// </summary>
        private Task DeleteSmapAsync(SmapInfoViewModel smapInfoViewModel) => smapInfoViewModel.DeleteSmapCommand.ExecuteAsync();

        private bool CanExecuteHandleSmapClick(SmapInfoViewModel smapInfoViewModel) => !smapInfoViewModel.IsInstallingSmap;

        /// <summary>
        /// The checks run in this order and the first match wins. A licence error always leads to a
        /// removal offer. The three install errors apply only while the item
        /// IsReadyForInstallation, so the specific cases get their own dialog before the generic
        /// HasError branch. Anything else is opened.
        /// </summary>
        private async Task HandleSmapClickAsync(SmapInfoViewModel smapInfoViewModel)
        {
            // Repeats the can-execute rule, so a click that arrives while the smap is installing
            // does nothing.
            if (!CanExecuteHandleSmapClick(smapInfoViewModel))
                return;

            if (smapInfoViewModel.HasLicenceError)
            {
                if (await userDialogs.ConfirmAsync(new DestructiveConfirmConfig
                {
                    Message    = AppResources.Dialog_RemoveSmapWithLicenseError_Text,
                    Title      = AppResources.Dialog_RemoveSmapWithLicenseError_Title,
                    OkText     = AppResources.Dialog_RemoveSmapWithLicenseError_Button_Ok,
                    CancelText = AppResources.Dialog_RemoveSmapWithLicenseError_Button_Cancel,
                }))
                {
                    // Goes through DeleteSmapCommand, which ends in the item's own delete command.
                    await DeleteSmapCommand.ExecuteAsync(smapInfoViewModel);
                }
                // Returns whether or not the user confirmed, so an item with a licence error is
                // never opened.
                return;
            }
            if (smapInfoViewModel.HasNoConnectionError && smapInfoViewModel.IsReadyForInstallation)
            {
                if (!await userDialogs.ConfirmAsync(new ConfirmConfig
                {
                    Message    = AppResources.Dialog_ConnectionErrorWhileInstalling_Text,
                    Title      = AppResources.Dialog_ConnectionErrorWhileInstalling_Title,
                    OkText     = AppResources.Dialog_ConnectionErrorWhileInstalling_Button_Ok,
                    CancelText = AppResources.Dialog_ConnectionErrorWhileInstalling_Button_Cancel,
                }))
                    return;

                // A retry happens only when the user confirms; cancelling leaves the item
                // unchanged.
                await RetryInstallationAsync(smapInfoViewModel);
                return;
            }
            if (smapInfoViewModel.HasClientOutDatedError && smapInfoViewModel.IsReadyForInstallation)
            {
                // An outdated client offers no retry, only an alert.
                await userDialogs.AlertAsync(new AlertConfig
                {
                    Message = AppResources.Dialog_ClientOutdatedWhileInstalling_Text,
                    Title   = AppResources.Dialog_ClientOutdatedWhileInstalling_Title,
                    OkText  = AppResources.Dialog_ClientOutdatedWhileInstalling_Button_Ok,
                });
                return;
            }
            if (smapInfoViewModel.HasError && smapInfoViewModel.IsReadyForInstallation)
            {
                if (!await userDialogs.ConfirmAsync(new ConfirmConfig
                {
                    Message    = AppResources.Dialog_UnspecificErrorWhileInstalling_Text,
                    Title      = AppResources.Dialog_UnspecificErrorWhileInstalling_Title,
                    OkText     = AppResources.Dialog_UnspecificErrorWhileInstalling_Button_Ok,
                    CancelText = AppResources.Dialog_UnspecificErrorWhileInstalling_Button_Cancel,
                }))
                    return;

                await RetryInstallationAsync(smapInfoViewModel);
                return;
            }

            await OpenSmapAsync(smapInfoViewModel);
        }

        /// <summary>
        /// Asks the install service to retry by token, then syncs with the backend.
        /// </summary>
        private async Task RetryInstallationAsync(SmapInfoViewModel smapInfoViewModel)
        {
            await smapInstallService.RetryInstallationAsync(smapInfoViewModel.TokenId);

            await uploadCenterService.SyncWithBackendAsync();
        }

        private async Task OpenSmapAsync(SmapInfoViewModel smapInfoViewModel)
        {
            // Opens only an item that exists, is not waiting for installation, is not deleted and
            // has a token; otherwise it silently does nothing.
            if (smapInfoViewModel != null
             && !smapInfoViewModel.IsReadyForInstallation
             && !smapInfoViewModel.IsDeleted
             && smapInfoViewModel.Token != null)
            {
                // Marks the smap as opened before navigating, so the flag is stored even if
                // navigation does not complete.
                await smapInfoService.SetWasAlreadyOpenedByUserAsync(smapInfoViewModel.Token.TokenId);

                var tokenId = smapInfoViewModel.Token.TokenId;

                await NavigateToSmapAsync(tokenId);
            }
        }

        /// <summary>
        /// The navigation object carries only the token id to SmapStartViewModel.
        /// </summary>
        private Task NavigateToSmapAsync(Guid tokenId) => NavigationService.Navigate<SmapStartViewModel, SmapNavigationObject>(new SmapNavigationObject
        {
            TokenId = tokenId
        });

        private async Task SmapInfoMsgReceivedAsync(SmapInfoMessage smapInfoMessage)
        {
            // Messages with an empty id are ignored without a service call.
            if (smapInfoMessage.SmapInfoId == Guid.Empty)
                return;

            var smapInfo = await smapInfoService.GetAsync(smapInfoMessage.SmapInfoId);

            // The messenger calls in on the main thread, and the await before this keeps that
            // context, so the list update starts there; ConfigureAwait(false) only affects the
            // nothing that follows.
            await UpdateSmapInfoAsync(smapInfo).ConfigureAwait(false);
        }

        private void JobStatusChanged(JobChangeMessage msg)
        {
            // The type test also rejects a null state, so the cast below cannot fail.
            if (!(msg.NewState is JobStateEnum))
                return;

            // Only the runtime sync job drives the general progress indicator: it shows while the
            // job is Executing and hides for any other state.
            if (msg.JobType == typeof(RuntimeSyncJob))
                ShowProgressIndependentOfSmap = (JobStateEnum) msg.NewState == JobStateEnum.Executing;
        }
    }
}
