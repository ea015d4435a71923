/*
 * Lists the records that were sent successfully and offers a command that deletes them all. Both
 * the status and no-data hints embed the same day-count text, built from the value 30. Clearing
 * does nothing unless SmapTokenId has a value. Otherwise it deletes every listed entry through
 * that entry's own delete command. Entries sort by task submission completion, falling back to
 * completion date.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
	[Service(typeof(SmapSuccessfulRecordsViewModel))]
	public class SmapSuccessfulRecordsViewModel : AbstractSmapRecordsViewModel<SuccessfulRecordEntryViewModel>
	{
		private AsyncCommand? clearSuccessfulRecordsCommand;

		public SmapSuccessfulRecordsViewModel(IMvxNavigationService navigationService,
			IRecordEntryService recordEntryService,
			Func<IDataRecordEntry, SuccessfulRecordEntryViewModel> recordEntryFactory,
			IMvxMessenger messenger)
			: base(navigationService, recordEntryService, recordEntryFactory, messenger)
		{
		}

		public override string Header => AppResources.SmapSuccessfulRecordsPage_Header;

		protected override bool CheckWithFilterCriteria(IDataRecordEntry e)
		{
			return RecordFilter.IsSuccessfulSent(e);
		}

		/// <summary>
		/// Formats the day-count resource with 30; the result is inserted into both StatusHint and
		/// NoDataHint.
		/// </summary>
		private string RecordsHideDelay =>
			AppResources.SmapSuccessfulRecords_RecordsHideDelay_Days.FormatWith(30);

		public string StatusHint =>
			string.Format(AppResources.SmapSuccessfulRecords_StatusHint, RecordsHideDelay);

		public string NoDataHint =>
			string.Format(AppResources.SmapSuccessfulRecords_NoDataHint, RecordsHideDelay);

		public AsyncCommand ClearSuccessfulRecordsCommand =>
			clearSuccessfulRecordsCommand ??= new AsyncCommand(ClearSuccessfulRecordsAsync);

		private async Task ClearSuccessfulRecordsAsync()
		{
			if (!SmapTokenId.HasValue)
			{
				return;
			}

			// Copies Records first so that deletions which change the collection do not disturb
			// the enumeration.
			var l = Records.ToList();
			foreach (SuccessfulRecordEntryViewModel e in l)
			{
				// Deletes one entry at a time, awaiting each; an exception from any delete ends
				// the loop and leaves the remaining entries in place.
				await e.DeleteCommand.ExecuteAsync();
			}
		}

		protected override Instant? SelectKeyForSort(
			SuccessfulRecordEntryViewModel recordItemViewModel)
		{
			// Uses the task submission completion date when present, otherwise the record's
			// completion date; both null gives a null key.
			return recordItemViewModel.TaskSubmissionCompletedDate ??
			       recordItemViewModel.CompletedDate;
		}
	}
}
