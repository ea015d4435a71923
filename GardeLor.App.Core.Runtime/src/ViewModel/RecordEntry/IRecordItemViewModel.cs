/*
 * Base record list item: a NodaTime creation instant, nullable local and server record ids, an
 * async interaction, and Update to refresh it from an entry.
 */
using MvvmCross.ViewModels;
using NodaTime;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    public interface IRecordItemViewModel : IMvxNotifyPropertyChanged
    {
        Instant CreatedDate { get; }

        Guid? LocalRecordId { get; }

        Guid? ServerRecordId { get; }

        Task InteractAsync();

        void Update(IDataRecordEntry entry);
    }
}
