/*
 * Lists the draft entries of a smap as task entry view models, with localized header and hint
 * texts for the drafts page. Which entries appear is decided by the CheckWithFilterCriteria
 * override, which delegates to RecordFilter.IsDraft. Building each row goes through the injected
 * factory passed to the base class.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using MvvmCross.Navigation;
    using MvvmCross.Plugin.Messenger;
    using Core.Services.DataRecords;
    using Shared.IoC;
    using Shared.Localization;
    using Model.Data.DataRecord.RecordEntry;

    [Service(typeof(SmapDraftsViewModel))]
    public class SmapDraftsViewModel : AbstractServerSmapRecordsViewModel<TaskRecordEntryViewModel>
    {
        public SmapDraftsViewModel(
            [NotNull] IMvxNavigationService navigationService,
            [NotNull] IRecordEntryService recordEntryService,
            [NotNull] Func<IDataRecordEntry, TaskRecordEntryViewModel> recordEntryFactory,
            [NotNull] IMvxMessenger messenger)
            : base(navigationService, recordEntryService, recordEntryFactory, messenger)
        {
            // These checks run only after the base constructor has already been given the same
            // arguments.
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (recordEntryService == null) throw new ArgumentNullException(nameof(recordEntryService));
            if (recordEntryFactory == null) throw new ArgumentNullException(nameof(recordEntryFactory));
            if (messenger == null) throw new ArgumentNullException(nameof(messenger));
        }

        public string NoDataHint => AppResources.DraftsPage_NoDataHint_Text;

        public string StatusHint => AppResources.DraftsPage_StatusHint_Text;

        public override string Header => AppResources.SmapDraftsPage_Header;

        /// <summary>
        /// An entry passes the drafts filter exactly when RecordFilter.IsDraft returns true for it;
        /// each entry is judged on its own.
        /// </summary>
        protected override bool CheckWithFilterCriteria(IDataRecordEntry e) => RecordFilter.IsDraft(e);
    }
}
