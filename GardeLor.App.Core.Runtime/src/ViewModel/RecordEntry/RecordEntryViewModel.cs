/*
 * Base view model for one record entry in a list: it wraps an IDataRecordEntry and exposes its
 * data as bindable, localized strings, plus delete and PDF commands. Every property reads through
 * RecordEntry, so a weak subscription on the entry answers any change with
 * RaiseAllPropertiesChanged, and Update swaps the entry and re-raises everything. Subclasses
 * supply Timestamp and InteractAsync, and may enable the PDF command or tighten the delete check.
 * Interaction dialogs are built in one place, which puts a task or record identifier in front of
 * the caller's format arguments and picks an alert or a confirm dialog.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using MvvmCross.WeakSubscription;
    using NodaTime;
    using Plugin.Connectivity.Abstractions;
    using Runtime.Services;
    using Core.Services.DataRecords;
    using Core.Services.Factories;
    using Shared;
    using Shared.Command;
    using Core.Platform.Contract;
    using Shared.Localization;
    using Shared.Logging;
    using Model.Data.DataRecord;
    using Model.Data.DataRecord.RecordEntry;
    using Model.SmapToken;

    public abstract class RecordEntryViewModel : MvxNotifyPropertyChanged, IRecordEntryViewModel
    {
        [NotNull]
        protected readonly IDataRecordService dataRecordService;
        [NotNull]
        protected readonly ILogService logService;
        [NotNull]
        protected readonly IMvxNavigationService navigationService;
        [NotNull]
        protected readonly ISmapLoader smapLoader;
        [NotNull]
        protected readonly IUserDialogs userDialogs;
        [NotNull]
        protected readonly IConnectivity connectivity;
        [NotNull]
        private readonly IRecordPdfViewer recordPdfViewer;
        [NotNull]
        protected readonly HumanReadableInstantConverter humanReadableInstantConverter;
        private AsyncCommand? deleteCommand;
        /// <summary>
        /// Holds the weak subscription on the current entry; Update disposes it before subscribing
        /// to the replacement, so the old entry stops refreshing this view model.
        /// </summary>
        private IDisposable? entryWeakSubscribe;
        private AsyncCommand? showAsPdfCommand;

        protected RecordEntryViewModel(
            IDataRecordEntry recordEntry,
            IRecordPdfViewer recordPdfViewer,
            ISmapLoader smapLoader,
            IUserDialogs userDialogs,
            IMvxNavigationService navigationService,
            IDataRecordService dataRecordService,
            ILogService logService,
            IConnectivity connectivity,
            HumanReadableInstantConverter humanReadableInstantConverter)
        {
            RecordEntry = recordEntry;
            this.recordPdfViewer = recordPdfViewer;
            this.smapLoader = smapLoader;
            this.userDialogs = userDialogs;
            this.navigationService = navigationService;
            this.dataRecordService = dataRecordService;
            this.logService = logService;
            this.connectivity = connectivity;
            this.humanReadableInstantConverter = humanReadableInstantConverter;
            // All properties derive from RecordEntry, so one catch-all refresh covers every change
            // of the entry.
            this.entryWeakSubscribe = RecordEntry.WeakSubscribe((_, __) => RaiseAllPropertiesChanged());
        }

        public NodaTime.Instant CreatedDate => RecordEntry.CreatedDate;

        public string CreatorMail => AppResources.RecordItem_CreatedBy_Text.FormatWith(RecordEntry.CreatorMail);

        /// <summary>
        /// Created lazily on first access and reused afterwards, so bindings always see the same
        /// command instance.
        /// </summary>
        public AsyncCommand DeleteCommand => this.deleteCommand ?? (this.deleteCommand = new AsyncCommand(DeleteAsync));

        public bool IsForwarded => RecordEntry.IsForwarded;
        public Guid? LocalRecordId => RecordEntry.LocalRecordId;

        /// <summary>
        /// Joins the prefix and one space with the recipient email, or with a default suffix when
        /// there is no submission request.
        /// </summary>
        public string ReceiverMail =>
            AppResources.RecordEntryViewModel_TransferToReceiverPrefix + " " + (RecordEntry.SubmissionRequest?.Recipient.Email ?? AppResources.RecordEntryViewModel_TransferToReceiverDefaultSuffix);

        public Guid? ServerRecordId => RecordEntry.ServerRecordId;

        public TokenDescriptor SmapToken => RecordEntry.SmapToken;

        /// <summary>
        /// The can-execute check comes from CanShowAsPdfCommand, which is false here, so the
        /// command stays disabled unless a subclass overrides it.
        /// </summary>
        public AsyncCommand ShowAsPdfCommand => this.showAsPdfCommand ?? (this.showAsPdfCommand = new AsyncCommand(ShowAsPdfAsync, CanShowAsPdfCommand));

        public RecordTypeEnum RecordType => RecordEntry.RecordType;

        public string? SendTimestamp => SendDate?.ToHumanReadable(this.humanReadableInstantConverter);

        public Instant? SendDate => RecordEntry.SendDate;

        public string SubmissionRequestedTimestamp =>
            RecordEntry.SubmissionRequest?.SubmissionRequestedDate.ToHumanReadable(this.humanReadableInstantConverter);

        public Instant? SubmissionRequestedDate => RecordEntry.SubmissionRequest?.SubmissionRequestedDate;

        public IDataRecordEntry RecordEntry { get; private set; }

        /// <summary>
        /// Falls back to the formatted send time when the entry has no title.
        /// </summary>
        public string Title => RecordEntry.Title ?? SendTimestamp;

        public abstract string Timestamp { get; }

        public abstract Task InteractAsync();

        /// <summary>
        /// Swaps in a newer snapshot of the same record; the subscription made in the constructor
        /// moves to the new entry.
        /// </summary>
        public void Update(IDataRecordEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));

            // RecordEntry is replaced first so that the subscription below attaches to the new
            // entry rather than the old one.
            RecordEntry = entry;
            this.entryWeakSubscribe?.Dispose();
            this.entryWeakSubscribe = RecordEntry.WeakSubscribe((_, __) => RaiseAllPropertiesChanged());
            // Raised explicitly so bindings show the new entry's values at once, without waiting
            // for that entry to change.
            RaiseAllPropertiesChanged();
        }

        protected virtual bool CanShowAsPdfCommand() => false;

        private async Task<bool> CheckPDFPermissionAsync()
        {
            // Entries of type ServerRecordEntry skip both checks below.
            if (RecordEntry is ServerRecordEntry)
                return true;

            var info = await this.smapLoader.GetSmapInfoAsync(RecordEntry.SmapToken.TokenId);

            // Without an active token user id for this entry's token, viewing is refused with a
            // no-permission alert.
            if (info.ActiveToken?.UserId == null)
            {
                await this.userDialogs.AlertAsync(AppResources.Dialog_Report_NoPermission_Text, AppResources.Dialog_Report_NoPermission_Title);
                return false;
            }

            // A submission that has already completed makes the function invalid for this item;
            // the alert is shown and false is returned.
            if (RecordEntry.SubmissionRequest is { SubmissionCompletedDate: { } })
            {
                await this.userDialogs.AlertAsync(
                    AppResources.Alert_InvalidFunctionOnItem_Text,
                    AppResources.Alert_InvalidFunctionOnItem_Title,
                    AppResources.Alert_InvalidFunctionOnItem_Button_Ok);
                return false;
            }

            return true;
        }

        private async Task DeleteAsync()
        {
            // The check is virtual, so LocalRecordId is tested again below before .Value is read,
            // whatever an override returns.
            if (!await IsDeletableCheckAndNotify()) return;

            // No server only items can be deleted
            if (!LocalRecordId.HasValue) return;

            await this.dataRecordService.MarkAsDeletedAsync(SmapToken, LocalRecordId.Value).ConfigureAwait(false);
        }

        /// <summary>
        /// Base rule: only entries with a local id can be deleted; otherwise the attempt is logged,
        /// an alert is shown and false is returned. Subclasses may override to add conditions.
        /// </summary>
        protected virtual async Task<bool> IsDeletableCheckAndNotify()
        {
            if (!LocalRecordId.HasValue)
            {
                this.logService.Error("Löschen für ServerOnlyRecord nicht zulässig.");
                await this.userDialogs.AlertAsync(AppResources.Alert_InvalidFunctionOnItem_Text, AppResources.Alert_InvalidFunctionOnItem_Title, AppResources.Alert_InvalidFunctionOnItem_Button_Ok);
                return false;
            }
            return true;
        }

        private async Task ShowAsPdfAsync()
        {
            // The permission check has already shown its own alert on failure, so this only
            // returns.
            if (!await CheckPDFPermissionAsync())
                return;

            await this.recordPdfViewer.UploadAndShowAsync(RecordEntry).ConfigureAwait(false);
        }

        protected Task AlertOnRecordInteractionAsync(
            bool isTask,
            string text,
            string title,
            string close,
            params object?[] args)
        =>
            this.userDialogs.AlertAsync(CreateRecordInteractionDialogConfig(isTask, text, title, close, null, args) as AlertConfig)!;

        protected Task<bool> ConfirmOnRecordInteractionAsync(
            bool isTask,
            string text,
            string title,
            string close,
            string function,
            params object?[] args)
            => this.userDialogs.ConfirmAsync(CreateRecordInteractionDialogConfig(isTask, text, title, close, function, args) as ConfirmConfig)!;

        private IStandardDialogConfig CreateRecordInteractionDialogConfig(bool isTask, string text, string title, string close,
            string? function = null, params object?[] args)
        {
            // Example: with args [Title, date], FormatWith receives [identifier, Title, date], so
            // the text's first argument is always the task or record identifier.
            var prefix = isTask ? AppResources.Dialog_RecordClick_TaskIdentifier : AppResources.Dialog_RecordClick_RecordIdentifier;
            var props = args.ToList();
            props.Insert(0, prefix);
            var extendedText = text.FormatWith(props.ToArray());
            // No function text gives an alert whose only button is close; with one, a confirm
            // whose OK is function and whose cancel is close. AlertOnRecordInteractionAsync passes
            // null and ConfirmOnRecordInteractionAsync passes its function, so their casts match;
            // a null function on the confirm path would make the as-cast yield null.
            return function == null
                ? new AlertConfig { Message = extendedText, Title = title, OkText = close }
                : (IStandardDialogConfig)new ConfirmConfig { Message = extendedText, Title = title, CancelText = close, OkText = function };
        }

        /// <summary>
        /// Builds an entry view model for a given record entry.
        /// </summary>
        public delegate IRecordEntryViewModel Factory([NotNull] IDataRecordEntry recordEntry);
    }
}
