/*
 * Lists a smap's failed record entries as FailedRecordEntryViewModel rows, with localized header
 * and hints for the failed-records page. The filter override delegates to RecordFilter.IsFailed.
 * The sort-key override orders rows by when submission was requested, or by send date for entries
 * without a submission request. Row creation goes through the injected factory handed to the base
 * class.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using MvvmCross.Navigation;
    using MvvmCross.Plugin.Messenger;
    using NodaTime;
    using Core.Services.DataRecords;
    using Shared.IoC;
    using Shared.Localization;
    using Model.Data.DataRecord.RecordEntry;

    [Service(typeof(SmapFailedRecordsViewModel))]
    public class SmapFailedRecordsViewModel : AbstractSmapRecordsViewModel<FailedRecordEntryViewModel>
    {
        public SmapFailedRecordsViewModel(
            [NotNull] IMvxNavigationService navigationService,
            [NotNull] IRecordEntryService recordEntryService,
            [NotNull] IMvxMessenger messenger,
            [NotNull] Func<IDataRecordEntry, FailedRecordEntryViewModel> recordEntryFactory)
            : base(navigationService, recordEntryService, recordEntryFactory, messenger)
        {
            // These checks run after the base constructor; the factory and the messenger are
            // passed to it in the opposite order to this constructor's parameters.
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (recordEntryService == null) throw new ArgumentNullException(nameof(recordEntryService));
            if (messenger == null) throw new ArgumentNullException(nameof(messenger));
            if (recordEntryFactory == null) throw new ArgumentNullException(nameof(recordEntryFactory));
        }

        public string StatusHint => AppResources.SmapFailedRecords_StatusHint;

        public string NoDataHint => AppResources.SmapFailedRecords_NoDataHint;

        public override string Header => AppResources.SmapFailedRecordsPage_Header;

        protected override bool CheckWithFilterCriteria(IDataRecordEntry e) => RecordFilter.IsFailed(e);

        /// <summary>
        /// Example: an entry with no submission request but a send date sorts by that send date;
        /// with neither, the key is null.
        /// </summary>
        protected override Instant? SelectKeyForSort(FailedRecordEntryViewModel recordItemViewModel) =>
            recordItemViewModel.SubmissionRequestedDate ?? recordItemViewModel.SendDate;
    }
}
