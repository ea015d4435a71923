/*
 * Presents a record entry that is still waiting to be sent or submitted, and tracks whether the
 * shared uploader is working on this very record. The constructor subscribes weakly to the
 * uploader's ActiveUploadChanged event, so IsActive is re-raised to bindings whenever the active
 * upload switches. IsActive compares the uploader's current upload against the entry's token id
 * and local record id. InteractAsync opens an informational alert through the base class's dialog
 * helper, and its wording depends on whether a send date already exists.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using MvvmCross.Navigation;
    using MvvmCross.WeakSubscription;
    using Plugin.Connectivity.Abstractions;
    using Services;
    using Core.Services.Factories;
    using Shared;
    using Core.Platform.Contract;
    using Shared.IoC;
    using Shared.Localization;
    using Shared.Logging;
    using Model.Data.DataRecord.RecordEntry;
    using Core.Services.Queue.JobRunner;
    using Model;

    [Service(typeof(PendingRecordEntryViewModel))]
    public class PendingRecordEntryViewModel : RecordEntryViewModel
    {
        [NotNull]
        private readonly IDataRecordUploader dataRecordUploader;
        /// <summary>
        /// Token for the weak event subscription, kept in a field so the subscription object stays
        /// reachable as long as this view model is.
        /// </summary>
        private IDisposable? dataRecordUploadProcessChangedSubscription;

        public PendingRecordEntryViewModel(IDataRecordEntry recordEntry,
            IRecordPdfViewer recordPdfViewer,
            ISmapLoader smapLoader,
            IUserDialogs userDialogs,
            IMvxNavigationService navigationService,
            [NotNull] IDataRecordService dataRecordService,
            ILogService logService,
            [NotNull] IConnectivity connectivity,
            IDataRecordUploader dataRecordUploader,
            HumanReadableInstantConverter humanReadableInstantConverter)
            : base(recordEntry, recordPdfViewer, smapLoader, userDialogs, navigationService, dataRecordService, logService, connectivity, humanReadableInstantConverter)
        {
            // These checks run only after the base constructor has already received and stored the
            // same arguments.
            if (recordEntry == null) throw new ArgumentNullException(nameof(recordEntry));
            if (recordPdfViewer == null) throw new ArgumentNullException(nameof(recordPdfViewer));
            if (smapLoader == null) throw new ArgumentNullException(nameof(smapLoader));
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (dataRecordService == null) throw new ArgumentNullException(nameof(dataRecordService));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
            if (connectivity == null) throw new ArgumentNullException(nameof(connectivity));
            if (dataRecordUploader == null) throw new ArgumentNullException(nameof(dataRecordUploader));
            if (humanReadableInstantConverter == null) throw new ArgumentNullException(nameof(humanReadableInstantConverter));

            this.dataRecordUploader = dataRecordUploader;
            // The handler ignores the event arguments and just raises IsActive, because IsActive
            // recomputes from the uploader's ActiveUpload on every read.
            this.dataRecordUploadProcessChangedSubscription =
                this.dataRecordUploader.WeakSubscribe<IDataRecordUploader, DataRecordUpload>(
                    nameof(IDataRecordUploader.ActiveUploadChanged),
                    (_, __) => RaisePropertyChanged(() => IsActive));
        }

        /// <summary>
        /// False when no upload is active; otherwise both the token id and the local record id must
        /// match, so an upload of another record under the same token does not mark this entry as
        /// active.
        /// </summary>
        public bool IsActive =>
            this.dataRecordUploader.ActiveUpload is { } dataRecordUpload &&
            dataRecordUpload.TokenId == RecordEntry.SmapToken.TokenId &&
            dataRecordUpload.LocalDataRecordId == this.LocalRecordId;

        /// <summary>
        /// Prefers the formatted send time and falls back to the time submission was requested.
        /// </summary>
        public override string Timestamp => SendTimestamp ?? SubmissionRequestedTimestamp;

        public override async Task InteractAsync()
        {
            // A send date means the record is already being sent; the dialog then gets Title and
            // the short send date as format arguments, after the task or record identifier that
            // the base helper puts first.
            if (RecordEntry.SendDate is { } sendDate)
            {
                await AlertOnRecordInteractionAsync(
                    RecordEntry.IsTask,
                    AppResources.Dialog_SendingRecordClick_Text,
                    AppResources.Dialog_SendingRecordClick_Title,
                    AppResources.Dialog_SendingRecordClick_Button_Close,
                    Title,
                    sendDate.ToHumanReadableShort(this.humanReadableInstantConverter));
            }
            else
            {
                // Without a send date the record is still awaiting submission; the requested date
                // and the recipient email both become null when there is no SubmissionRequest,
                // which the params object? array accepts.
                await AlertOnRecordInteractionAsync(
                    RecordEntry.IsTask,
                    AppResources.Dialog_SubmittingRecordClick_Text,
                    AppResources.Dialog_SubmittingRecordClick_Title,
                    AppResources.Dialog_SubmittingRecordClick_Button_Close,
                    Title,
                    RecordEntry.SubmissionRequest?.SubmissionRequestedDate
                        .ToHumanReadableShort(this.humanReadableInstantConverter),
                    RecordEntry.SubmissionRequest?.Recipient.Email).ConfigureAwait(false);
            }
        }

        private void OnActiveUploadChanged(object _, DataRecordUpload __) => RaisePropertyChanged(() => IsActive);
    }
}
