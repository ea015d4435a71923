/*
 * Represents one successfully sent record entry, adding completion dates and tap handling to the
 * base record entry view model. Timestamp and the two date properties read from the wrapped record
 * and its submission request. Tapping a completed record shows a confirmation with its completion
 * and send dates, and opens the PDF when confirmed. Tapping a record without a completion date
 * shows an alert describing the submission: requested date, recipient email and completion date.
 * Showing the PDF is always allowed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using NodaTime;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Shared;
using JetBrains.Annotations;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using IConnectivity=Plugin.Connectivity.Abstractions.IConnectivity;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
	[Service(typeof(SuccessfulRecordEntryViewModel))]
	public class SuccessfulRecordEntryViewModel : RecordEntryViewModel
	{
		public SuccessfulRecordEntryViewModel(IDataRecordEntry recordEntry,
			IRecordPdfViewer recordPdfViewer, ISmapLoader smapLoader, IUserDialogs userDialogs,
			IMvxNavigationService navigationService, IDataRecordService dataRecordService,
			ILogService logService, IConnectivity connectivity,
			HumanReadableInstantConverter humanReadableInstantConverter)
			: base(recordEntry, recordPdfViewer, smapLoader, userDialogs, navigationService,
				dataRecordService, logService, connectivity,
				humanReadableInstantConverter)
		{
		}

		public override string? Timestamp
		{
			// Prefers CompletedDate; when it is null the submission completion date is used, and
			// when both are null Timestamp is null.
			get => CompletedDate?.ToHumanReadable(humanReadableInstantConverter) ??
			       TaskSubmissionCompletedDate?.ToHumanReadable(humanReadableInstantConverter);
		}

		public Instant? CompletedDate => RecordEntry.CompletedDate;

		/// <summary>
		/// Null when the record has no submission request or that request has no completion date.
		/// </summary>
		public Instant? TaskSubmissionCompletedDate => RecordEntry.SubmissionRequest?.SubmissionCompletedDate;

		/// <summary>
		/// True only when the submission request carries a completion date.
		/// </summary>
		public bool HasCompletedSubmissionRequest => TaskSubmissionCompletedDate.HasValue;

		[SuppressMessage("ReSharper", "SpecifyStringComparison")]
		public override async Task InteractAsync()
		{
			// A completion date selects the confirm-and-open-PDF path; a record without one gets
			// an informational alert about its submission instead.
			if (CompletedDate.HasValue)
			{
				// The confirmation's result decides the next step: only a true result, from the
				// function button, runs ShowAsPdfCommand.
				if (await ConfirmOnRecordInteractionAsync(RecordEntry.IsTask,
					AppResources.Dialog_CompletedRecordClick_Text,
					AppResources.Dialog_CompletedRecordClick_Title,
					AppResources.Dialog_CompletedRecordClick_Button_Close,
					AppResources.Dialog_CompletedRecordClick_Button_Function, Title,
					CompletedDate.HasValue
						? CompletedDate.Value.ToHumanReadableShort(humanReadableInstantConverter)
						: null,
					RecordEntry.SendDate.HasValue
						? RecordEntry.SendDate.Value.ToHumanReadableShort(
							humanReadableInstantConverter)
						: null))
				{
					await ShowAsPdfCommand.ExecuteAsync();
				}
			}
			else
			{
				// Null-conditional access passes null for requested date, recipient email and
				// completion date when there is no submission request.
				await AlertOnRecordInteractionAsync(RecordEntry.IsTask,
					AppResources.Dialog_TransferedRecordClick_Text,
					AppResources.Dialog_TransferedRecordClick_Title,
					AppResources.Dialog_TransferedRecordClick_Button_Close, Title,
					RecordEntry.SubmissionRequest?.SubmissionRequestedDate.ToHumanReadableShort(
						humanReadableInstantConverter),
					RecordEntry.SubmissionRequest?.Recipient.Email, RecordEntry.SubmissionRequest?.SubmissionCompletedDate?.ToHumanReadableShort(
						humanReadableInstantConverter)).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Successful entries can always be shown as a PDF, regardless of the base class's check.
		/// </summary>
		protected override bool CanShowAsPdfCommand()
		{
			return true;
		}
	}
}
