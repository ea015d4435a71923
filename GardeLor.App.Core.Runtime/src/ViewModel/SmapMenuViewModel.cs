/*
 * Drives the menu screen for the current smap. It reads the smap from a shared cache and shows
 * counts of drafts, pending records, failed records, open tasks and local tasks. It also offers
 * commands that open sub-screens keyed by the smap's token id. A full load runs on Initialize and
 * again whenever the cache raises SmapChanged. Messenger messages refresh only the task counts
 * (SmapInfoMessage) or only the record counts (RecordEntryCacheChangedMessage). When the token id
 * is null, the record counts reset to zero and every navigation command except leaving does
 * nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Runtime.ViewModel.SmapDetails;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.Core.Services.DataRecords;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    [Service(typeof(SmapMenuViewModel))]
    public class SmapMenuViewModel : BaseViewModel<SmapNavigationObject>
    {
        private readonly IUserDialogs userDialogs;
        private readonly IRecordEntryService recordEntryService;
        private readonly ILogService logService;

        private AsyncCommand leaveSmapCommand;
        private AsyncCommand openFailedRecordsCommand;
        private AsyncCommand openPendingRecordsCommand;
        private AsyncCommand openSmapStartCommand;
        private AsyncCommand openDraftsCommand;
        private AsyncCommand openTasksCommand;
        private AsyncCommand openSmapDetailsCommand;
        private AsyncCommand openSuccessfulRecordsCommand;

        /// <summary>
        /// Every count starts at zero and stays zero until the first load or message updates it.
        /// </summary>
        private int failedDataRecordsCount = 0;
        private int pendingDataRecordsCount = 0;
        private int draftsCount = 0;
        private int openTasksCount = 0;
        private int localTasksCount = 0;
        /// <summary>
        /// Has no notifying property, so a change here reaches bindings only through
        /// RaiseAllPropertiesChanged in LoadSmapAsync.
        /// </summary>
        private bool canCreateTasks = false;

        private readonly IExistingSmapViewModelCache smapViewModelCache;
        private readonly ITaskRecipientsService recipientsService;

        public SmapMenuViewModel(
            IUserDialogs userDialogs,
            IMvxMessenger messenger,
            IMvxNavigationService navigationService,
            IRecordEntryService recordEntryService,
            ILogService logService,
            IExistingSmapViewModelCache smapViewModelCache,
            ITaskRecipientsService recipientsService
            )
            : base(navigationService)
        {
            this.userDialogs = userDialogs ?? throw new ArgumentNullException(nameof(userDialogs));

            // The base constructor has already received navigationService before this check runs.
            // The messenger is not stored because it is only needed to create the subscriptions
            // below.
            if (messenger == null) { throw new ArgumentNullException(nameof(messenger)); }
            if (navigationService == null) { throw new ArgumentNullException(nameof(navigationService)); }
            if (recordEntryService == null) { throw new ArgumentNullException(nameof(recordEntryService)); }
            if (logService == null) { throw new ArgumentNullException(nameof(logService)); }
            if (smapViewModelCache == null) { throw new ArgumentNullException(nameof(smapViewModelCache)); }
            if (recipientsService == null) { throw new ArgumentNullException(nameof(recipientsService)); }

            this.recordEntryService = recordEntryService;
            this.logService = logService;
            this.smapViewModelCache = smapViewModelCache;
            this.recipientsService = recipientsService;

            // Reloading the whole smap here also refreshes Smap, both task counts, record counts
            // and the create-tasks permission. The handler hands the reload task to Async.Run
            // instead of awaiting it inside the event.
            SmapChangedWeakSubscription = smapViewModelCache.WeakSubscribe(
                nameof(smapViewModelCache.SmapChanged),
                (_, __) => Async.Run(LoadSmapAsync()));

            // MvvmCross messenger subscriptions are weak by default, so both tokens are kept in
            // fields to keep the handlers alive. Task counts are read synchronously from Smap,
            // while record counts need an async query.
            smapInfoMsgToken = messenger.SubscribeOnMainThread<SmapInfoMessage>((_) => UpdateTaskCount());
            recordChangedMsgToken = messenger.SubscribeOnMainThread<RecordEntryCacheChangedMessage>((_) => Async.Run(UpdateRecordCountAsync()));
        }

        /// <summary>
        /// Is null when there is no current smap or it has no token. Record counting and all Open
        /// commands check it first.
        /// </summary>
        public Guid? SmapTokenId => Smap?.Token?.TokenId;

        [DependsOn(nameof(FailedDataRecordsCount))]
        public bool HasFailedDataRecords => FailedDataRecordsCount > 0;

        [DependsOn(nameof(PendingDataRecordsCount))]
        public bool HasPendingDataRecords => PendingDataRecordsCount > 0;

        [DependsOn(nameof(DraftsCount))]
        public bool HasDrafts => DraftsCount > 0;

        public string TasksLabel => AppResources.SmapMenu_TasksEntry_Label;

        public string DraftsLabel => AppResources.SmapMenu_DraftsEntry_Label;

        public string TransferredLabel => AppResources.SmapMenu_TransferredEntry_Label;

        public string PendingLabel => AppResources.SmapMenu_PendingEntry_Label;

        public string FailedLabel => AppResources.SmapMenu_FailedEntry_Label;

        /// <summary>
        /// canCreateTasks is not listed as a dependency. Example: with both task counts at 0 and
        /// canCreateTasks true, this returns true, but bindings only learn of it through the full
        /// property refresh.
        /// </summary>
        [DependsOn(nameof(OpenTasksCount))]
        [DependsOn(nameof(LocalTasksCount))]
        public bool HasTasksOrPermission => OpenTasksCount > 0 ||
            LocalTasksCount > 0 ||
            canCreateTasks;

        public int FailedDataRecordsCount
        {
            get => failedDataRecordsCount;
            private set => SetProperty(ref failedDataRecordsCount, value);
        }

        public int PendingDataRecordsCount
        {
            get => pendingDataRecordsCount;
            private set => SetProperty(ref pendingDataRecordsCount, value);
        }

        public int DraftsCount
        {
            get => draftsCount;
            private set => SetProperty(ref draftsCount, value);
        }

        public int OpenTasksCount
        {
            get => openTasksCount;
            private set => SetProperty(ref openTasksCount, value);
        }

        public int LocalTasksCount
        {
            get => localTasksCount;
            private set => SetProperty(ref localTasksCount, value);
        }

        private readonly MvxSubscriptionToken smapInfoMsgToken;
        private readonly MvxSubscriptionToken recordChangedMsgToken;

        private MvxWeakEventSubscription<IExistingSmapViewModelCache> SmapChangedWeakSubscription;

        private IExistingSmapViewModel smap;

        public IExistingSmapViewModel Smap
        {
            get => smap;
            private set => SetProperty(ref smap, value);
        }

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public AsyncCommand OpenSmapStartCommand => openSmapStartCommand ??= new AsyncCommand(OpenSmapStartAsync);
        public AsyncCommand OpenDraftsCommand => openDraftsCommand ??= new AsyncCommand(OpenDraftsAsync);
        public AsyncCommand OpenTasksCommand => openTasksCommand ??= new AsyncCommand(OpenTasksAsync);
        public AsyncCommand OpenPendingRecordsCommand => openPendingRecordsCommand ??= new AsyncCommand(OpenPendingRecordsAsync);
        public AsyncCommand OpenSuccessfulRecordsCommand => openSuccessfulRecordsCommand ??= new AsyncCommand(OpenSuccessfulRecordsAsync);
        public AsyncCommand OpenFailedRecordsCommand => openFailedRecordsCommand ??= new AsyncCommand(OpenFailedRecordsAsync);
        public AsyncCommand OpenSmapDetailsCommand => openSmapDetailsCommand ??= new AsyncCommand(OpenSmapDetailsAsync);
        public AsyncCommand LeaveSmapCommand => leaveSmapCommand ??= new AsyncCommand(LeaveSmapAsync);

        /// <summary>
        /// Only rejects null. The navigation object's contents are not read, because the smap comes
        /// from the cache.
        /// </summary>
        public override void Prepare(SmapNavigationObject navObject)
        {
            if (navObject == null) { throw new ArgumentNullException(nameof(navObject)); }
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await LoadSmapAsync();
        }

        /// <summary>
        /// Example: if the local-only entries include two drafts and one pending record,
        /// DraftsCount is 2, PendingDataRecordsCount is 1 and FailedDataRecordsCount is 0, so
        /// HasDrafts and HasPendingDataRecords become true.
        /// </summary>
        private async Task UpdateRecordCountAsync()
        {
            if (SmapTokenId == null)
            {
                DraftsCount = 0;
                PendingDataRecordsCount = 0;
                FailedDataRecordsCount = 0;
                return;
            }

            // The token id is read again after this await. If Smap changed in between, the counts
            // belong to the token read here.
            var entries = await recordEntryService.GetLocalOnlyEntriesAsync(SmapTokenId.Value);

            // The entries are enumerated once per filter, and each count uses its own RecordFilter
            // predicate.
            DraftsCount = entries.Count(RecordFilter.IsDraft);
            PendingDataRecordsCount = entries.Count(RecordFilter.IsPending);
            FailedDataRecordsCount = entries.Count(RecordFilter.IsFailed);
        }

        private void UpdateTaskCount()
        {
            // A null Smap gives zero for both counts.
            OpenTasksCount = Smap?.OpenTasksCount ?? 0;
            LocalTasksCount = Smap?.LocalTasksCount ?? 0;
        }

        private Task LeaveSmapAsync()
        {
            // Navigates forward to the smap list instead of closing this view model.
            return NavigationService.Navigate<ListOfSmapsViewModel>();
        }

        /// <summary>
        /// Order matters here. Smap is set first because UpdateTaskCount and SmapTokenId read it.
        /// Record counts are computed before the permission check.
        /// </summary>
        private async Task LoadSmapAsync()
        {
            try
            {
                Smap = smapViewModelCache.GetCurrent();
                UpdateTaskCount();
                await UpdateRecordCountAsync();

                // Returning here keeps canCreateTasks at its previous value and skips the full
                // property refresh.
                if (SmapTokenId == null) { return; }

                // This local shadows the field, so the field is assigned explicitly through this.
                var canCreateTasks = await recipientsService.CanGetAsync(SmapTokenId.Value);

                this.canCreateTasks = canCreateTasks;

                // Raises change notifications for every property. Without it, the new
                // canCreateTasks value would never reach HasTasksOrPermission bindings.
                await RaiseAllPropertiesChanged();
            }
            catch (SmapReadException e)
            {
                // Only SmapReadException is handled. Any other exception propagates to Initialize
                // or to the Async.Run call that started the reload.
                logService.Error(e);

                await userDialogs.AlertAsync(Messages.SmapLoadFailed);

                // Runs after the awaited alert completes, so the screen closes once the user has
                // seen the failure message.
                await NavigationService.Close(this);
            }
        }

        /// <summary>
        /// Each Open method follows the same pattern: do nothing when there is no token, otherwise
        /// pass a new navigation object carrying only the token id.
        /// </summary>
        private Task OpenFailedRecordsAsync()
        {
            if (SmapTokenId == null) { return Task.CompletedTask; }

            var nav = new SmapNavigationObject
            {
                TokenId = SmapTokenId.Value
            };

            return NavigationService.Navigate<SmapFailedRecordsViewModel, SmapNavigationObject>(nav);
        }

        private Task OpenSmapDetailsAsync()
        {
            if (SmapTokenId == null) { return Task.CompletedTask; }

            return NavigationService.Navigate<ExistingSmapDetailsViewModel, SmapNavigationObject>(
                new SmapNavigationObject { TokenId = SmapTokenId.Value });
        }

        private Task OpenPendingRecordsAsync()
        {
            if (SmapTokenId == null) { return Task.CompletedTask; }

            return NavigationService.Navigate<SmapPendingRecordsViewModel, SmapNavigationObject>(
                new SmapNavigationObject { TokenId = SmapTokenId.Value });
        }

        private Task OpenSmapStartAsync()
        {
            if (SmapTokenId == null) { return Task.CompletedTask; }

            return NavigationService.Navigate<SmapStartViewModel, SmapNavigationObject>(
                new SmapNavigationObject { TokenId = SmapTokenId.Value });
        }

        private Task OpenDraftsAsync()
        {
            if (SmapTokenId == null) { return Task.CompletedTask; }

            return NavigationService.Navigate<SmapDraftsViewModel, SmapNavigationObject>(
                new SmapNavigationObject { TokenId = SmapTokenId.Value });
        }

        private Task OpenTasksAsync()
        {
            if (SmapTokenId == null) { return Task.CompletedTask; }

            return NavigationService.Navigate<SmapTasksViewModel, SmapNavigationObject>(
                new SmapNavigationObject { TokenId = SmapTokenId.Value });
        }

        /// <summary>
        /// Unlike the other record screens, successful records are not counted here, so this entry
        /// has no matching Has property.
        /// </summary>
        private Task OpenSuccessfulRecordsAsync()
        {
            if (SmapTokenId == null) { return Task.CompletedTask; }

            return NavigationService.Navigate<SmapSuccessfulRecordsViewModel, SmapNavigationObject>(
                new SmapNavigationObject { TokenId = SmapTokenId.Value });
        }
    }
}
