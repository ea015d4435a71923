/*
 * Shows a server-generated PDF report for a data record behind a cancellable loading dialog.
 * UploadAndShowAsync first makes sure the record is on the server, either by refreshing caches or
 * by uploading a local unfinished record. It then downloads the PDF by the record's token, version
 * and server id and passes it with a derived timestamp to the native viewer. Errors of the app's
 * base exception type become alerts chosen by exception type, unless the load was cancelled.
 * lockObject guards loadingDialog, the single dialog slot shared across calls.
 */
using Acr.UserDialogs;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services.Queue.JobRunner;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.Services
{ 
    [Service(typeof(IRecordPdfViewer))]
    public class RecordPdfViewer: IRecordPdfViewer
    {
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// Set while a report load shows its dialog; a second call that finds it set opens no other
        /// dialog.
        /// </summary>
        private IProgressDialog? loadingDialog;
        private readonly INativeFileDisplayService nativeFileDisplayService;
        /// <summary>
        /// Taken when loadingDialog is created and when it is hidden after a load ends.
        /// </summary>
        private readonly object lockObject;
        private readonly IRecordEntryService recordEntryService;
        private readonly ILogService logService;
        private readonly ITransferManager transferManager;
        private readonly IDataRecordUploader dataRecordUploader;

        public RecordPdfViewer(IUserDialogs userDialogs, INativeFileDisplayService nativeFileDisplayService, IRecordEntryService recordEntryService, ILogService logService, ITransferManager transferManager, IDataRecordUploader dataRecordUploader)
        {
#pragma warning disable IDE0016 // Verwendung von "throw"-Ausdruck bevorzugen
            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }
            if (nativeFileDisplayService == null)
            {
                throw new ArgumentNullException(nameof(nativeFileDisplayService));
            }
            if (recordEntryService == null)
            {
                throw new ArgumentNullException(nameof(recordEntryService));
            }
            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }
            if (transferManager == null)
            {
                throw new ArgumentNullException(nameof(transferManager));
            }
            if(dataRecordUploader == null)
            {
                throw new ArgumentNullException(nameof(dataRecordUploader));
            }
#pragma warning restore IDE0016 // Verwendung von "throw"-Ausdruck bevorzugen

            this.lockObject = new object();
            this.userDialogs = userDialogs;
            this.nativeFileDisplayService = nativeFileDisplayService;
            this.recordEntryService = recordEntryService;
            this.logService = logService;
            this.transferManager = transferManager;
            this.dataRecordUploader = dataRecordUploader;
        }

        public async Task UploadAndShowAsync(IDataRecordEntry recordEntry)
        {
            if (recordEntry == null) throw new ArgumentNullException(nameof(recordEntry));

            // Cancelled by the dialog's cancel button, or when another load already shows a
            // dialog. Only ShowErrorMessageAsync reads the token, so cancelling suppresses the
            // error alert but does not stop the upload or download.
            CancellationTokenSource cTS = new CancellationTokenSource();
            try
            {
                this.InitializeLoadingDialog(cTS);
                try
                {
                    // ConfigureAwait(true) resumes on the captured context, so the viewer and
                    // alert calls that follow run there.
                    await InternalUploadAsync(recordEntry).ConfigureAwait(true);

                    DataRecordPdf pdf = await DownloadAsync(recordEntry).ConfigureAwait(true);
                    NodaTime.Instant timeStamp = CalculateTimeStamp(recordEntry);
                    await nativeFileDisplayService.ShowPdfOnDeviceAsync(pdf, timeStamp).ConfigureAwait(true);
                }
                catch(BaseJalrefenException ex)
                {
                    // Only BaseJalrefenException is turned into an alert; any other exception
                    // propagates after the finally block has hidden the dialog.
                    await this.ShowErrorMessageAsync(ex, cTS.Token).ConfigureAwait(true);
                }
            }
            finally
            {
                // Hides the current dialog and disposes the token source even when the load failed
                // or threw.
                lock(this.lockObject)
                {
                    this.HideLoading();
                    if (cTS != null)
                    {
                        cTS.Dispose();
                        cTS = null;
                    }
                }
            }
        }

        private static Instant CalculateTimeStamp(IDataRecordEntry recordEntry)
        {
            // Picks ReceivedCompletedDate when ReceivedDate is not later than it, otherwise
            // ReceivedDate. For example, received 10:00 and completed 10:05 gives 10:05. When the
            // comparison is false, ReceivedDate is taken, and a null result throws below.
            Instant? timeStamp = recordEntry.ReceivedDate <= recordEntry.ReceivedCompletedDate ? recordEntry.ReceivedCompletedDate : recordEntry.ReceivedDate;

            if (!timeStamp.HasValue)
            {
                throw new InvalidOperationException("timeStamp darf nicht null sein");
            }
            return timeStamp.Value;
        }

        private async Task InternalUploadAsync(IDataRecordEntry recordEntry)
        {
            // A record held only on the server is refreshed from the backend; a local one not yet
            // completed is uploaded first so the report can be generated from it. A completed one
            // is already on the server.
            if (!recordEntry.IsLocalAvailable)
            {
                await this.recordEntryService.RefreshCachesAsync(recordEntry.SmapToken.TokenId).ConfigureAwait(true);
            }
            else if (recordEntry.CompletedDate == null)
            {
                // The upload is keyed by the local id, so a local unfinished record without one is
                // rejected.
                if (recordEntry.LocalRecordId == null) throw new InvalidOperationException("local dataRecord must have a LocalRecordId");

                await this.dataRecordUploader.UploadAsync(recordEntry.SmapToken, recordEntry.LocalRecordId.Value).ConfigureAwait(true);
            }
        }

        private void InitializeLoadingDialog(CancellationTokenSource cTS)
        {
            lock (this.lockObject)
            {
                if (this.loadingDialog != null)
                {
                    // Another load's dialog is already up, so this call cancels its own token: it
                    // runs without a dialog of its own and shows no error alert.
                    cTS.Cancel();
                    return;
                }

                // The cancel action cancels the token and hides the dialog at once, while the
                // upload and download keep running.
                this.loadingDialog = this.userDialogs.Loading(AppResources.Dialog_Report_Loading_Text, () =>
                {
                    cTS.Cancel();
                    this.HideLoading();
                }, AppResources.Dialog_Report_Loading_Button_Cancel, true, MaskType.Clear);
            }
        }

        private Task<DataRecordPdf> DownloadAsync(IDataRecordEntry recordEntry)
        {
            Guid recordTokenId = recordEntry.SmapToken.TokenId;
            // The report is addressed by token id, token version and server record id, so a record
            // missing its server id cannot be fetched and throws below.
            Shared.VersionInfo version = EnsureNotNull.ForArgumentMember(() => recordEntry.SmapToken.Version, nameof(recordEntry));
            if(recordEntry.ServerRecordId == null)
            {
                throw new InvalidOperationException("ServerRecordId darf nicht null sein");
            }
            Guid recordId = recordEntry.ServerRecordId.Value;
            return this.transferManager.GetPdfReportAsync(recordTokenId, version, recordId);
        }

        private Task ShowErrorMessageAsync(System.Exception ex,CancellationToken cT)
        {
            // A cancelled load shows no alert, whether the user cancelled or another load's dialog
            // was already showing.
            if(cT.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            // Each listed backend failure maps to its own localized alert text and title.
            switch (ex)
            {
                case SmapConnectionException _:
                    return this.userDialogs.AlertAsync(AppResources.Dialog_Report_Offline_Text, AppResources.Dialog_Report_Offline_Title);
                case InvalidTokenTypeException _:
                    return this.userDialogs.AlertAsync(AppResources.Dialog_Report_NoPermission_Text, AppResources.Dialog_Report_NoPermission_Title);
                case ServerDataRecordNotFoundException _:
                    return this.userDialogs.AlertAsync(AppResources.Dialog_Report_RecordNotFound_Text, AppResources.Dialog_Report_RecordNotFound_Title);
                case SmapVersionIsDeletedException _:
                    return this.userDialogs.AlertAsync(AppResources.Dialog_Report_SmapVersionDeleted_Text, AppResources.Dialog_Report_SmapVersionDeleted_Title);
                // Any other BaseJalrefenException gets the generic download error.
                default:
                    return this.userDialogs.AlertAsync(AppResources.Dialog_Report_DownloadError_Text, AppResources.Dialog_Report_DownloadError_Title);
            }
        }

        private void HideLoading()
        {
            // Clearing the field after disposal lets the next load open a new dialog.
            this.loadingDialog?.Dispose();
            this.loadingDialog = null;
        }
    }
}
