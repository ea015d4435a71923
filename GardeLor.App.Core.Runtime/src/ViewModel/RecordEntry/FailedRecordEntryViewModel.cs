/*
 * View model for one list entry whose send or submission failed. Tapping it runs a chain of error
 * checks, and the first one that matches picks a confirmation dialog. If the user confirms, the
 * entry is either deleted through the inherited DeleteCommand or its transmission is restarted.
 * Both exposed commands are created on first read and then reused. Reopening for edit converts the
 * failed record through the data record service, navigates to the drafts or tasks list and then
 * shows an alert. Deleting adds a refusal for tasks and a destructive confirmation on top of the
 * base class check.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Shared;
using System;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
	[Service(typeof(FailedRecordEntryViewModel), Shared.IoC.ServiceBehaviour.NewInstance, ServiceScope.Every)]
	public class FailedRecordEntryViewModel : RecordEntryViewModel
	{
		/// <summary>
		/// Backing fields for the commands, filled on first read of the matching property.
		/// </summary>
		private AsyncCommand restartTransmissionCommand;
		private AsyncCommand reopenForEditCommand;

		public FailedRecordEntryViewModel(
			IDataRecordEntry recordEntry, 
			IRecordPdfViewer recordPdfViewer, 
			ISmapLoader smapLoader, 
			IUserDialogs userDialogs, 
			IMvxNavigationService navigationService, 
			IDataRecordService dataRecordService,
			ILogService logService,
			IConnectivity connectivity,
			HumanReadableInstantConverter humanReadableInstantConverter)
			: base(recordEntry, recordPdfViewer, smapLoader, userDialogs, navigationService, dataRecordService, logService, connectivity, humanReadableInstantConverter)
		{
			// These checks run only after the base constructor has already received the same
			// arguments.
			if (recordEntry == null)
			{
				throw new ArgumentNullException("recordEntry");
			}
			if (recordPdfViewer == null)
			{
				throw new ArgumentNullException("recordPdfViewer");
			}
			if (smapLoader == null)
			{
				throw new ArgumentNullException("smapLoader");
			}
			if (userDialogs == null)
			{
				throw new ArgumentNullException("userDialogs");
			}
			if (navigationService == null)
			{
				throw new ArgumentNullException("navigationService");
			}
			if (dataRecordService == null)
			{
				throw new ArgumentNullException("dataRecordService");
			}
			if (logService == null)
			{
				throw new ArgumentNullException("logService");
			}
			if (connectivity == null)
			{
				throw new ArgumentNullException("connectivity");
			}
			if (humanReadableInstantConverter == null)
			{
				throw new ArgumentNullException("humanReadableInstantConverter");
			}
		}

		public AsyncCommand RestartTransmissionCommand
		{
			get
			{
				// The first read creates the command and later reads return the same instance, so
				// every binding shares one command and its state.
				return this.restartTransmissionCommand ?? (this.restartTransmissionCommand = new AsyncCommand(RestartTransmissionAsync));
			}
		}

		private Task RestartTransmissionAsync()
		{
			// An entry without a local id has nothing to restart, so the method returns an already
			// completed task and never calls the service.
			if (!this.LocalRecordId.HasValue)
			{
				return Task.CompletedTask;
			}

			// The service task is returned without being awaited, so its failures reach whoever
			// awaits this method or the command.
			return this.dataRecordService.RestartTransmissionAsync(this.RecordEntry.SmapToken, this.LocalRecordId.Value);
		}

		public AsyncCommand ReopenForEditCommand
		{
			get
			{
				return this.reopenForEditCommand ?? (this.reopenForEditCommand = new AsyncCommand(ReopenForEditAsync));
			}
		}

		/// <summary>
		/// Steps run in this order: convert the record, navigate to its list, then show the alert.
		/// A failure at any step skips the steps after it.
		/// </summary>
		private async Task ReopenForEditAsync()
		{
			if (!this.LocalRecordId.HasValue)
			{
				return;
			}

			// The converted record, not RecordEntry, decides the target list and supplies the
			// title shown in the alert.
			var updatedRecord = await this.dataRecordService.ConvertFailedForEditAsync(this.RecordEntry.SmapToken, this.LocalRecordId.Value);

			var navObject = new SmapNavigationObject()
				{
					TokenId = this.RecordEntry.SmapToken.TokenId
				};

			// Only records and tasks have a list to return to. Any other record type throws after
			// the record has already been converted for edit.
			switch (updatedRecord.RecordType)
			{
				case RecordTypeEnum.Record:
					await this.navigationService.Navigate<SmapDraftsViewModel, SmapNavigationObject>(navObject);
					break;
				case RecordTypeEnum.Task:
					await this.navigationService.Navigate<SmapTasksViewModel, SmapNavigationObject>(navObject);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// The list name in the message comes from IsTask, which is checked separately from the
			// RecordType switch above. ConfigureAwait(false) is safe here because no code runs
			// after this await.
			await
				this.userDialogs.AlertAsync(
					AppResources.FailedRecordViewModel_ReopenForEdit_Dialog_Message.FormatWith(updatedRecord.Title, updatedRecord.IsTask ? AppResources.SmapTasksPage_Header : AppResources.SmapDraftsPage_Header),
					AppResources.FailedRecordViewModel_ReopenForEdit_Dialog_Title,
					AppResources.FailedRecordViewModel_ReopenForEdit_Dialog_OK).ConfigureAwait(false);
		}

		public override string Timestamp
		{
			// When SendTimestamp is null, the timestamp when submission was requested is shown
			// instead.
			get { return this.SendTimestamp ?? this.SubmissionRequestedTimestamp; }
		}

		/// <summary>
		/// Branches are tried in order and the first match wins. Both SmapVersionDeleted branches
		/// can only delete the entry, and every other branch restarts transmission. Because the
		/// SendDate branch comes before the user-not-found and permission checks, a record that has
		/// a send date always gets the completing dialog, even if one of those submit flags is also
		/// set. Declining any dialog does nothing.
		/// </summary>
		public async override Task InteractAsync()
		{
			if (this.RecordEntry.HasSmapVersionDeletedSendError)
			{
				// If there is no send date, the date argument passed to the dialog is null.
				var confirmation = await this.ConfirmOnRecordInteractionAsync(
					this.RecordEntry.IsTask,
					AppResources.Dialog_CompletingFailedRecordClick_SVD_Text,
					AppResources.Dialog_CompletingFailedRecordClick_SVD_Title,
					AppResources.Dialog_CompletingFailedRecordClick_SVD_Button_Close,
					AppResources.Dialog_CompletingFailedRecordClick_SVD_Button_Function,
					this.Title,
					this.RecordEntry.SendDate?.ToHumanReadableShort(humanReadableInstantConverter));

				if (confirmation)
				{
					await this.DeleteCommand.ExecuteAsync();
				}
			}
			else if (this.RecordEntry.HasSmapVersionDeletedSubmitError)
			{
				// Without a SubmissionRequest, both the date and the recipient email are passed as
				// null. The Recipient itself is dereferenced without a null check.
				var confirmation = await this.ConfirmOnRecordInteractionAsync(
					this.RecordEntry.IsTask,
					AppResources.Dialog_SubmittingFailedRecordClick_SVD_Text,
					AppResources.Dialog_SubmittingFailedRecordClick_SVD_Title,
					AppResources.Dialog_SubmittingFailedRecordClick_SVD_Button_Close,
					AppResources.Dialog_SubmittingFailedRecordClick_SVD_Button_Function,
					this.Title,
					this.RecordEntry.SubmissionRequest?.SubmissionRequestedDate.ToHumanReadableShort(humanReadableInstantConverter),
					this.RecordEntry.SubmissionRequest?.Recipient.Email);

				if (confirmation)
				{
					await this.DeleteCommand.ExecuteAsync();
				}

			}
			else if (this.RecordEntry.SendDate.HasValue)
			{
				var confirmation = await this.ConfirmOnRecordInteractionAsync(
					this.RecordEntry.IsTask,
					AppResources.Dialog_CompletingFailedRecordClick_Text,
					AppResources.Dialog_CompletingFailedRecordClick_Title,
					AppResources.Dialog_CompletingFailedRecordClick_Button_Close,
					AppResources.Dialog_CompletingFailedRecordClick_Button_Function,
					this.Title,
					this.RecordEntry.SendDate.HasValue ? this.RecordEntry.SendDate.Value.ToHumanReadableShort(humanReadableInstantConverter) : null);

				if (confirmation)
				{
					// The private method is called directly rather than through
					// RestartTransmissionCommand, so the missing-local-id guard still applies.
					await this.RestartTransmissionAsync();
				}
			}
			else if (this.RecordEntry.HasUserNotFoundSubmitError)
			{
				var confirmation = await this.ConfirmOnRecordInteractionAsync(
					this.RecordEntry.IsTask,
					AppResources.Dialog_SubmittingFailedRecordClick_UNF_Text,
					AppResources.Dialog_SubmittingFailedRecordClick_UNF_Title,
					AppResources.Dialog_SubmittingFailedRecordClick_UNF_Button_Close,
					AppResources.Dialog_SubmittingFailedRecordClick_UNF_Button_Function,
					this.Title,
					this.RecordEntry.SubmissionRequest?.SubmissionRequestedDate.ToHumanReadableShort(humanReadableInstantConverter),
					this.RecordEntry.SubmissionRequest?.Recipient.Email);

				if (confirmation)
				{
					await this.RestartTransmissionAsync();
				}
			}
			else if (this.RecordEntry.HasInsufficientPermissionsSubmitError)
			{
				var confirmation = await this.ConfirmOnRecordInteractionAsync(
					this.RecordEntry.IsTask,
					AppResources.Dialog_SubmittingFailedRecordClick_IP_Text,
					AppResources.Dialog_SubmittingFailedRecordClick_IP_Title,
					AppResources.Dialog_SubmittingFailedRecordClick_IP_Button_Close,
					AppResources.Dialog_SubmittingFailedRecordClick_IP_Button_Function,
					this.Title,
					this.RecordEntry.SubmissionRequest?.SubmissionRequestedDate.ToHumanReadableShort(humanReadableInstantConverter),
					this.RecordEntry.SubmissionRequest?.Recipient.Email);

				if (confirmation)
				{
					await this.RestartTransmissionAsync();
				}
			}
			else
			{
				// Fallback for any other failed submission, which uses the generic submitting
				// texts.
				var confirmation = await this.ConfirmOnRecordInteractionAsync(
					this.RecordEntry.IsTask,
					AppResources.Dialog_SubmittingFailedRecordClick_Text,
					AppResources.Dialog_SubmittingFailedRecordClick_Title,
					AppResources.Dialog_SubmittingFailedRecordClick_Button_Close,
					AppResources.Dialog_SubmittingFailedRecordClick_Button_Function,
					this.Title,
					this.RecordEntry.SubmissionRequest?.SubmissionRequestedDate.ToHumanReadableShort(humanReadableInstantConverter),
					this.RecordEntry.SubmissionRequest?.Recipient.Email);

				if (confirmation)
				{
					await this.RestartTransmissionAsync();
				}
			}
		}

		/// <summary>
		/// Deletion needs three things to pass in order: the base check, a non-task entry, and the
		/// user's confirmation. Failing any one of them returns false.
		/// </summary>
		protected async override Task<bool> IsDeletableCheckAndNotify()
		{
			if (!await base.IsDeletableCheckAndNotify())
			{
				return false;
			}

			if (this.RecordEntry.IsTask)
			{
				// Tasks cannot be deleted from this entry. The user is told why, and the method
				// returns false without asking for confirmation.
				await this.userDialogs.AlertAsync(AppResources.Alert_InvalidFunctionOnItem_Text, AppResources.Alert_InvalidFunctionOnItem_Title, AppResources.Alert_InvalidFunctionOnItem_Button_Ok);
				return false;
			}

			var confirmConfig = new DestructiveConfirmConfig
				{
					Message = AppResources.Dialog_ConfirmFailedDelete_Text.FormatWith(this.Title),
					Title = AppResources.Dialog_ConfirmFailedDelete_Title,
					OkText = AppResources.Dialog_ConfirmFailedDelete_Button_Delete,
					CancelText = AppResources.Dialog_ConfirmFailedDelete_Button_Cancel,
				};

			// The result of the confirmation dialog is the final answer. Cancelling returns false,
			// so the entry is kept.
			return await this.userDialogs.ConfirmAsync(confirmConfig).ConfigureAwait(false);
		}
	}
}
