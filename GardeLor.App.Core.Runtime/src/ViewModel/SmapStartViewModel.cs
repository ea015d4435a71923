/*
 * Backs the start screen of one smap, identified by SmapTokenId. The id comes from Prepare or from
 * a saved bundle. Initialize then loads the smap, its preview-mode model and its pages, and
 * subscribes to changes in its update state. Messenger events and view appearances rebuild four
 * inline notifications (failed, record, update, task) from the record cache and the upload center.
 * The commands navigate to detail pages, each passing the same token id, and some first clear the
 * state behind the notification that was tapped.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.ViewModel.PreviewMode;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition;
using GardeLor.App.Core.Runtime.ViewModel.SmapDetails;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Services.Queue.JobRunner;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    /// <summary>
    /// Registered as a service under its own type. Each notification property is null when there is
    /// nothing to show, and its Has* flag follows from that.
    /// </summary>
    [Service(typeof(SmapStartViewModel))]
    public class SmapStartViewModel : BaseViewModel<SmapNavigationObject>, IHaveSmapMenuViewModel
    {
        private readonly UploadCenterService uploadCenterService;
        private readonly ILogService logService;
        private readonly IUserDialogs userDialogs;
        private InlineNotificationViewModel failedDataNotification;
        private InlineNotificationViewModel recordNotification;
        /// <summary>
        /// The command fields are created lazily by their properties on first access and then
        /// reused.
        /// </summary>
        private AsyncCommand showMoreFailedNotificationCommand;
        private AsyncCommand showMoreRecordNotificationCommand;
        private AsyncCommand showMoreUpdateNotificationCommand;
        private AsyncCommand showTaskPageCommand;
        private InlineNotificationViewModel updateNotification;
        private readonly IExistingSmapViewModelCache smapViewModelCache;
        private InlineNotificationViewModel taskNotification;
        private readonly SmapPagesViewModelSource smapPagesViewModelSource;
        private readonly ISmapModuleCache smapModuleCache;
        private readonly IRecordEntryService recordEntryService;
        private readonly IDataRecordUploader dataRecordUploader;
        private readonly IPreviewModeViewModelFactory previewModeViewModelFactory;
        /// <summary>
        /// Backing field for Smap. UpdateSmapTaskNotification reads this field directly, not the
        /// property.
        /// </summary>
        private IExistingSmapViewModel smap;
        private SmapPagesViewModel smapPages;
        private ISmapStartPreviewModeViewModel previewModeViewModel;

        /// <summary>
        /// Null until Prepare or the bundle methods set it. The navigation commands and the
        /// notification builders return early while it is null.
        /// </summary>
        public Guid? SmapTokenId { get; set; }

        public SmapStartViewModel(IUserDialogs userDialogs,
            UploadCenterService uploadCenterService,
            ILogService logService,
            IMvxMessenger messenger,
            IMvxNavigationService navigationService,
            IExistingSmapViewModelCache smapViewModelCache,
            SmapPagesViewModelSource smapPagesViewModelSource,
            ISmapModuleCache smapModuleCache,
            IRecordEntryService recordEntryService,
            IDataRecordUploader dataRecordUploader,
            IPreviewModeViewModelFactory previewModeViewModelFactory) : base(navigationService)
        {
            this.userDialogs = userDialogs ?? throw new ArgumentNullException(nameof(userDialogs));
            this.uploadCenterService =
                uploadCenterService ?? throw new ArgumentNullException(nameof(uploadCenterService));
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));
            // The messenger is only used for the subscriptions below and is not stored.
            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            // The navigation service is kept by the base class, which exposes it as
            // NavigationService.
            if (navigationService == null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            this.smapViewModelCache = smapViewModelCache ?? throw new ArgumentNullException(nameof(smapViewModelCache));
            this.smapPagesViewModelSource = smapPagesViewModelSource ??
                                            throw new ArgumentNullException(nameof(smapPagesViewModelSource));
            this.smapModuleCache = smapModuleCache ?? throw new ArgumentNullException(nameof(smapModuleCache));
            this.recordEntryService = recordEntryService ?? throw new ArgumentNullException(nameof(recordEntryService));
            this.dataRecordUploader = dataRecordUploader ?? throw new ArgumentNullException(nameof(dataRecordUploader));

            this.previewModeViewModelFactory = previewModeViewModelFactory ??
                                               throw new ArgumentNullException(nameof(previewModeViewModelFactory));

            // MvvmCross messenger subscriptions are weak by default and last only while their
            // token is referenced, so each token is stored in a field. The handlers run on the
            // main thread, so the notification properties are set there.
            jobChangedMsgToken = messenger.SubscribeOnMainThread<JobChangeMessage>(msg =>
            {
                // Job changes go through the filtering overload, which refreshes only when the
                // message carries this smap's token id.
                Async.Run(UpdateInlineNotificationsAsync(msg));
            });

            queueManagerStatusMsgToken = messenger.SubscribeOnMainThread<QueueManagerStatusMessage>(_ =>
            {
                UpdateInlineNotifications();
            });

            recordEntryCacheChangedMsgToken = messenger.SubscribeOnMainThread<RecordEntryCacheChangedMessage>(_ =>
            {
                UpdateInlineNotifications();
            });

            // Smap info only affects the open-task count, so only the task notification is
            // rebuilt, without the cache reads the other notifications need.
            smapInfoMsgToken = messenger.SubscribeOnMainThread<SmapInfoMessage>(_ => { TaskNotification = UpdateSmapTaskNotification(); });
        }

        public AsyncCommand ShowMoreFailedNotificationCommand =>
            showMoreFailedNotificationCommand ??= new AsyncCommand(OpenFailedRecordsAsync);

        public AsyncCommand ShowTaskPageCommand => showTaskPageCommand ??= new AsyncCommand(OpenTasksViewModelAsync);

        /// <summary>
        /// The command can execute only while UpdateNotification is of type UpdateSuccessful. It is
        /// tied to UpdateNotification so its state follows that property.
        /// </summary>
        [DependsOn(nameof(UpdateNotification))]
        public AsyncCommand ShowMoreUpdateNotificationCommand => showMoreUpdateNotificationCommand ??=
            new AsyncCommand(ShowMoreUpdateNotificationAsync, CanMoreUpdateNotification);

        public AsyncCommand ShowMoreRecordNotificationCommand => showMoreRecordNotificationCommand ??=
            new AsyncCommand(ShowMoreRecordNotificationAsync);

        public InlineNotificationViewModel FailedDataNotification
        {
            get => failedDataNotification;
            set => SetProperty(ref failedDataNotification, value);
        }

        public InlineNotificationViewModel UpdateNotification
        {
            get => updateNotification;
            set => SetProperty(ref updateNotification, value);
        }

        public InlineNotificationViewModel TaskNotification
        {
            get => taskNotification;
            set => SetProperty(ref taskNotification, value);
        }

        public InlineNotificationViewModel RecordNotification
        {
            get => recordNotification;
            set => SetProperty(ref recordNotification, value);
        }

        /// <summary>
        /// Each flag is true whenever the matching notification exists. For example,
        /// RecordNotification is null when nothing is pending, sending or recently delivered.
        /// </summary>
        [DependsOn(nameof(RecordNotification))] public bool HasRecordNotification => RecordNotification != null;

        [DependsOn(nameof(UpdateNotification))] public bool HasUpdateNotification => UpdateNotification != null;

        [DependsOn(nameof(FailedDataNotification))]
        public bool HasFailedDataNotification => FailedDataNotification != null;

        [DependsOn(nameof(TaskNotification))] public bool HasTaskNotification => TaskNotification != null;

        /// <summary>
        /// Only records the token id. Loading the smap happens later in Initialize.
        /// </summary>
        public override void Prepare(SmapNavigationObject navObject)
        {
            if (navObject == null)
            {
                throw new ArgumentNullException(nameof(navObject));
            }

            SmapTokenId = navObject.TokenId;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Runs on every appearance, before the smap-dependent steps.
            smapModuleCache.Forget();

            // On the first appearance Initialize may not have finished, so Smap can still be null.
            // The outdated-client check is then skipped for that appearance.
            if (Smap != null)
            {
                Async.Run(Smap.ShowOutdatedClientMessageIfNecessaryAsync());
            }

            // Fire-and-forget. ProcessUpdateAsync waits for initialization itself, so it may start
            // before LoadSmapAsync completes.
            Async.Run(ProcessUpdateAsync());

            UpdateInlineNotifications();
        }

        [Localizable(false)]
        private async Task ProcessUpdateAsync()
        {
            // InitializeTask wraps Initialize, that is LoadSmapAsync. If that failed with a
            // SmapReadException, Smap stays null and the error branch below is taken.
            await InitializeTask.Task.ConfigureAwait(false);

            if (Smap == null)
            {
                logService.Error(
                    "Die Smap-Property darf nach erfolgreicher Initialisierung des VM nicht null sein.");
                return;
            }

            await Smap.ProcessUpdateAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the menu for the same smap. This is a no-op when no token id is known.
        /// </summary>
        public Task InitializeMenuAsync()
        {
            if (!SmapTokenId.HasValue)
            {
                return Task.CompletedTask;
            }

            var navObject = new SmapNavigationObject
            {
                TokenId = SmapTokenId.Value
            };

            return NavigationService.Navigate<SmapMenuViewModel, SmapNavigationObject>(navObject);
        }

        public override Task Initialize()
        {
            return LoadSmapAsync();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            // Clears the two states behind the UpdateSuccessful and DeliverySuccessful
            // notifications when the screen is left.
            ResetNotifications();
        }

        private void ResetNotifications()
        {
            Smap?.ResetUpdateCompleted();

            if (SmapTokenId != null)
            {
                uploadCenterService.ResetLastCycleSuccessfulDataRecordsCount(SmapTokenId.Value);
            }
        }

        private void UpdateInlineNotifications()
        {
            Async.Run(UpdateInlineNotificationsAsync());
        }

        private async Task UpdateInlineNotificationsAsync()
        {
            // Without a token or a loaded smap there is nothing to query. Preview smaps get no
            // notifications, so the properties keep their previous values.
            if (SmapTokenId == null || Smap == null || Smap.IsPreview)
            {
                return;
            }

            var tokenId = SmapTokenId.Value;

            // The record cache is read twice, once here and once for pending records. Each builder
            // awaits its own read.
            FailedDataNotification = await CreateFailedNotificationAsync(tokenId);
            // Pending or sending takes precedence over delivered. For example, 3 pending records
            // and 5 delivered in the last cycle give PendingData with count 3; the successful
            // count is only shown once nothing is pending.
            RecordNotification = await CreatePendingNotificationAsync(tokenId) ?? CreateSuccessfulNotification(tokenId);
            UpdateNotification = await UpdateSmapUpdateNotificationAsync(tokenId);

            // Synchronous, because the open-task count comes from the loaded smap rather than from
            // a service.
            TaskNotification = UpdateSmapTaskNotification();
        }

        /// <summary>
        /// CanExecute predicate for ShowMoreUpdateNotificationCommand. It also returns false while
        /// UpdateNotification is null.
        /// </summary>
        private bool CanMoreUpdateNotification()
        {
            return UpdateNotification?.NotificationType == InlineNotificationViewModel.NotificationTypeEnum
                .UpdateSuccessful;
        }

        private async Task<InlineNotificationViewModel> CreateFailedNotificationAsync(Guid tokenId)
        {
            var entries = await recordEntryService.GetEntriesFromCacheAsync(tokenId);
            // Zero failed entries yields null, which hides the failed-data notification.
            var failedCount = entries.Count(RecordFilter.IsFailed);
            if (failedCount <= 0)
            {
                return null;
            }

            return new InlineNotificationViewModel(InlineNotificationViewModel.NotificationTypeEnum.FailedData,
                failedCount);
        }

        private async Task<InlineNotificationViewModel> CreatePendingNotificationAsync(Guid tokenId)
        {
            var entries = await recordEntryService.GetEntriesFromCacheAsync(tokenId);
            var activePendingRecords = entries.Where(RecordFilter.IsPending).ToList();
            var pendingCount = activePendingRecords.Count;

            // Shows SendingData when a pending record is the active upload, or when a transfer
            // runs and at least one record is pending. For example, with 2 pending and
            // TransferInProgress true, the result is SendingData(2). With TransferInProgress true
            // and 0 pending, the result is null.
            if (activePendingRecords.Any(pR => pR.LocalRecordId == dataRecordUploader.ActiveUpload?.LocalDataRecordId) ||
                uploadCenterService.TransferInProgress && pendingCount > 0)
            {
                return new InlineNotificationViewModel(InlineNotificationViewModel.NotificationTypeEnum.SendingData,
                    pendingCount);
            }

            if (pendingCount > 0)
            {
                return new InlineNotificationViewModel(InlineNotificationViewModel.NotificationTypeEnum.PendingData,
                    pendingCount);
            }

            return null;
        }

        private InlineNotificationViewModel CreateSuccessfulNotification(Guid tokenId)
        {
            // This per-token count is reset on ViewDisappeared and when the DeliverySuccessful
            // notification is tapped.
            var successful = uploadCenterService.GetLastCycleSuccessfulDataRecordsCount(tokenId);
            if (successful <= 0)
            {
                return null;
            }

            return new InlineNotificationViewModel(
                InlineNotificationViewModel.NotificationTypeEnum.DeliverySuccessful, successful);
        }

        private InlineNotificationViewModel UpdateSmapTaskNotification()
        {
            // An open-task count of 0 yields null.
            if (SmapTokenId == null || smap == null || smap.OpenTasksCount == 0)
            {
                return null;
            }

            return new InlineNotificationViewModel(InlineNotificationViewModel.NotificationTypeEnum.TaskAvailable,
                smap.OpenTasksCount);
        }

        /// <summary>
        /// Only SmapReadException is handled here. Any other exception propagates out of
        /// Initialize.
        /// </summary>
        private async Task LoadSmapAsync()
        {
            try
            {
                // A missing token is raised as SmapReadException, so it takes the same
                // alert-and-close path as a failed read.
                if (!SmapTokenId.HasValue)
                {
                    throw new SmapReadException(
                        AppResources.Error_LoadSmapPage_ParameterMissing.FormatWith(nameof(SmapStartViewModel)));
                }

                // Setting Smap before the subscriptions means the handlers below can read the
                // property.
                Smap = await smapViewModelCache.GetAsync(SmapTokenId.Value);
                PreviewModeViewModel = previewModeViewModelFactory.CreateForSmapStart(Smap.Preview);

                // The subscription is kept in a field. SmapPages is replaced each time the source
                // emits a pages model for this smap.
                smapPagesSubscription = smapPagesViewModelSource.ObserveSmapPagesViewModel(Smap)
                    .Subscribe(p => SmapPages = p);

                // Rebuilds all notifications whenever IsUpdateCompleted changes on the smap. The
                // subscription object is stored so the weak subscription stays alive.
                smapUpdateCompletedChangedSubscription = Smap.WeakSubscribe(
                    () => Smap.IsUpdateCompleted,
                    (_, _) => { UpdateInlineNotifications(); });

                // Fills the notifications once the smap is available, without waiting for a
                // message.
                await UpdateInlineNotificationsAsync();
            }
            catch (SmapReadException ex)
            {
                await HandleLoadErrorAsync(ex);
            }
        }

        /// <summary>
        /// Logs the error, shows the load-failed alert and then closes this view model. Closing
        /// waits until the alert is dismissed.
        /// </summary>
        private async Task HandleLoadErrorAsync(Exception ex)
        {
            logService.Error(ex);

            await userDialogs.AlertAsync(Messages.SmapLoadFailed);
            await NavigationService.Close(this);
        }

        #region Properties

        public IExistingSmapViewModel Smap
        {
            get => smap;
            private set => SetProperty(ref smap, value);
        }

        public ISmapStartPreviewModeViewModel PreviewModeViewModel
        {
            get => previewModeViewModel;
            private set => SetProperty(ref previewModeViewModel, value);
        }

        public SmapPagesViewModel SmapPages
        {
            get => smapPages;
            private set => SetProperty(ref smapPages, value);
        }

        #endregion

        #region Command

        private Task OpenFailedRecordsAsync()
        {
            if (!SmapTokenId.HasValue)
            {
                return Task.CompletedTask;
            }

            return NavigationService.Navigate<SmapFailedRecordsViewModel, SmapNavigationObject>(
                new SmapNavigationObject
                {
                    TokenId = SmapTokenId.Value
                });
        }

        private Task OpenPendingRecordsAsync()
        {
            if (!SmapTokenId.HasValue)
            {
                return Task.CompletedTask;
            }

            return NavigationService.Navigate<SmapPendingRecordsViewModel, SmapNavigationObject>(
                new SmapNavigationObject
                {
                    TokenId = SmapTokenId.Value
                });
        }

        private Task OpenTasksViewModelAsync()
        {
            if (!SmapTokenId.HasValue)
            {
                return Task.CompletedTask;
            }

            return NavigationService.Navigate<SmapTasksViewModel, SmapNavigationObject>(new SmapNavigationObject
            {
                TokenId = SmapTokenId.Value
            });
        }

        /// <summary>
        /// Dispatches on the current record notification. Sending and pending both open the pending
        /// list. A null notification, or any other type, does nothing.
        /// </summary>
        private Task ShowMoreRecordNotificationAsync()
        {
            switch (RecordNotification?.NotificationType)
            {
                case InlineNotificationViewModel.NotificationTypeEnum.SendingData:
                case InlineNotificationViewModel.NotificationTypeEnum.PendingData:
                    return OpenPendingRecordsAsync();
                case InlineNotificationViewModel.NotificationTypeEnum.DeliverySuccessful:
                    if (!SmapTokenId.HasValue)
                    {
                        return Task.CompletedTask;
                    }

                    // The successful count is reset before navigating, so that record notification
                    // is cleared when the view comes back.
                    uploadCenterService.ResetLastCycleSuccessfulDataRecordsCount(SmapTokenId.Value);
                    return NavigationService.Navigate<SmapSuccessfulRecordsViewModel, SmapNavigationObject>(
                        new SmapNavigationObject
                        {
                            TokenId = SmapTokenId.Value
                        });
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Repeats the CanExecute check, because the notification may change between evaluation and
        /// execution.
        /// </summary>
        private Task ShowMoreUpdateNotificationAsync()
        {
            if (UpdateNotification?.NotificationType !=
                InlineNotificationViewModel.NotificationTypeEnum.UpdateSuccessful)
            {
                return Task.CompletedTask;
            }

            // The update-completed state is cleared before the token check, so it is reset even
            // when no navigation follows.
            Smap?.ResetUpdateCompleted();

            if (!SmapTokenId.HasValue)
            {
                return Task.CompletedTask;
            }

            return NavigationService.Navigate<ExistingSmapDetailsViewModel, SmapNavigationObject>(
                new SmapNavigationObject
                {
                    TokenId = SmapTokenId.Value
                });
        }

        #endregion

        #region Private

        /// <summary>
        /// Refreshes only for job changes about this smap. A missing local id, or a message without
        /// a token id, is ignored.
        /// </summary>
        private async Task UpdateInlineNotificationsAsync(JobChangeMessage message)
        {
            if (!SmapTokenId.HasValue)
            {
                return;
            }

            if (!message.TokenId.HasValue)
            {
                return;
            }

            if (message.TokenId.Value != SmapTokenId.Value)
            {
                return;
            }

            await UpdateInlineNotificationsAsync();
        }

        /// <summary>
        /// A running update load wins. LoadingUpdate is returned even when IsUpdateCompleted is
        /// also true.
        /// </summary>
        private async Task<InlineNotificationViewModel> UpdateSmapUpdateNotificationAsync(Guid tokenId)
        {
            if (await uploadCenterService.GetIsLoadingUpdateAsync(tokenId))
            {
                return new InlineNotificationViewModel(InlineNotificationViewModel.NotificationTypeEnum.LoadingUpdate);
            }

            if (Smap == null)
            {
                return null;
            }

            if (!Smap.IsUpdateCompleted)
            {
                return null;
            }

            return new InlineNotificationViewModel(InlineNotificationViewModel.NotificationTypeEnum.UpdateSuccessful);
        }

        #endregion

        #region Reload ViewModel

        /// <summary>
        /// Bundle key under which the token id is saved and restored as text.
        /// </summary>
        private const string saveStateId = "SmapTokenId";

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Stores the id in its string form, which Guid.Parse reads back in the two restore
            // methods.
            bundle.Data.Add(saveStateId, SmapTokenId.ToString());
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // Applied only when the key exists and the current id equals Guid.Empty, so an id
            // already set by Prepare is not overwritten.
            if (parameters.Data.ContainsKey(saveStateId) && SmapTokenId == Guid.Empty)
            {
                SmapTokenId = Guid.Parse(parameters.Data[saveStateId]);
            }
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // Unlike InitFromBundle, this overwrites the current id whenever the key is present.
            if (state.Data.ContainsKey(saveStateId))
            {
                SmapTokenId = Guid.Parse(state.Data[saveStateId]);
            }
        }

        #endregion

        /// <summary>
        /// Kept as fields so the messenger and property-change subscriptions live as long as this
        /// view model.
        /// </summary>
        private MvxSubscriptionToken jobChangedMsgToken;
        private MvxSubscriptionToken queueManagerStatusMsgToken;
        private MvxSubscriptionToken smapInfoMsgToken;
        private MvxSubscriptionToken recordEntryCacheChangedMsgToken;
        private MvxNamedNotifyPropertyChangedEventSubscription<bool> smapUpdateCompletedChangedSubscription;
        private IDisposable smapPagesSubscription;
    }
}
