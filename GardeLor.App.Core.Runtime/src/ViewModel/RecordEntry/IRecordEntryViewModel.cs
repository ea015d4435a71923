/*
 * Record entry list item with timestamp, creator mail, title, smap token and the underlying entry,
 * plus commands to delete it and to show it as a PDF.
 */
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    public interface IRecordEntryViewModel : IRecordItemViewModel
    {
        string Timestamp { get; }

        string CreatorMail { get; }

        AsyncCommand DeleteCommand { get; }

        IDataRecordEntry RecordEntry { get; }

        AsyncCommand ShowAsPdfCommand { get; }

        TokenDescriptor SmapToken { get; }

        string Title { get; }
    }
}
