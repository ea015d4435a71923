/*
 * Lists the pending record entries and lets the user start a sync with the backend, keeping the
 * status text and the send command in step with upload state. Two sources drive refreshes. A
 * main-thread messenger subscription to queue manager status messages re-checks the command's
 * can-execute and re-raises the status hint. A weak subscription to the uploader's
 * active-upload-changed event re-raises the hint only. Both the hint and the command read
 * TransferInProgress from the upload center service, so sending is unavailable while a transfer
 * runs.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.WeakSubscription;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Services.Queue.JobRunner;
using JetBrains.Annotations;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
	[Service(typeof(SmapPendingRecordsViewModel))]
	public class SmapPendingRecordsViewModel : AbstractSmapRecordsViewModel<PendingRecordEntryViewModel>
	{
		private readonly UploadCenterService uploadCenterService;
		/// <summary>
		/// Held in a field so the messenger subscription lives as long as the view model; MvvmCross
		/// drops a subscription once its token is collected.
		/// </summary>
		private readonly MvxSubscriptionToken queueManagerStatusMsgToken;
		private AsyncCommand? sendDataCommand;
		/// <summary>
		/// Kept for the same reason as the token: the weak event subscription must stay reachable
		/// to keep delivering events.
		/// </summary>
		[NotNull] private readonly MvxWeakEventSubscription<IDataRecordUploader, DataRecordUpload>
			dataRecordUploadProcessChangedSubscription;

		public SmapPendingRecordsViewModel(
			IMvxNavigationService navigationService,
			UploadCenterService uploadCenterService,
			IRecordEntryService recordEntryService,
			IDataRecordUploader dataRecordUploader,
			Func<IDataRecordEntry, PendingRecordEntryViewModel> recordEntryFactory,
			IMvxMessenger messenger)
			: base(navigationService, recordEntryService, recordEntryFactory, messenger)
		{
			this.uploadCenterService = uploadCenterService ??
			                           throw new ArgumentNullException(nameof(uploadCenterService));

			// Delivered on the main thread because the handler raises command and property change
			// notifications that bound UI reacts to.
			queueManagerStatusMsgToken = messenger.SubscribeOnMainThread<QueueManagerStatusMessage>(
				QueueManagerStatusChangedReceived);

			dataRecordUploadProcessChangedSubscription =
				dataRecordUploader.WeakSubscribe<IDataRecordUploader, DataRecordUpload>(
					nameof(dataRecordUploader.ActiveUploadChanged),
					(_, _) => { RaisePropertyChanged(() => StatusHint); });
		}

		public string StatusHint
		{
			get
			{
				// With no transfer the hint is the pending text. During a transfer, one active
				// record gives the sending text; no active record gives the background-transfer
				// text.
				if (!uploadCenterService.TransferInProgress)
				{
					return AppResources.SmapPendingRecords_PendingRecords;
				}

				return Records.Any(model => model.IsActive)
					? AppResources.SmapPendingRecords_SendingRecords
					: AppResources.SmapPendingRecords_TransferInBackground;
			}
		}

		public string NoDataHint => AppResources.SmapPendingRecords_NoDataHint;

		/// <summary>
		/// Created once on first access; CanSendData is evaluated again only when
		/// RaiseCanExecuteChanged is called.
		/// </summary>
		public AsyncCommand SendDataCommand =>
			sendDataCommand ??= new AsyncCommand(SendDataAsync, CanSendData);

		private bool CanSendData()
		{
			return !uploadCenterService.TransferInProgress;
		}

		private void QueueManagerStatusChangedReceived(
			QueueManagerStatusMessage queueManagerStatusMessage)
		{
			SendDataCommand.RaiseCanExecuteChanged();

			RaisePropertyChanged(() => StatusHint);
		}

		private Task SendDataAsync()
		{
			// The sync task is returned unawaited so the AsyncCommand awaits it and tracks its
			// completion.
			return uploadCenterService.SyncWithBackendAsync();
		}

		public override string Header => AppResources.SmapPendingRecordsPage_Header;

		protected override bool CheckWithFilterCriteria(IDataRecordEntry e)
		{
			return RecordFilter.IsPending(e);
		}

		protected override Instant? SelectKeyForSort(PendingRecordEntryViewModel recordItemViewModel)
		{
			// Sorts by the submission requested date, falling back to the send date; when both are
			// null the key is null.
			return recordItemViewModel.SubmissionRequestedDate ?? recordItemViewModel.SendDate;
		}
	}
}
