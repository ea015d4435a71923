/*
 * Controls a smap's data record: its id, draft and task flags, title and field data. It can also
 * save, send and delete the record or change its title.
 */
using GardeLor.App.Core.Model.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.SmapContext
{
    public interface ISmapDataController : IDisposable
    {
        Guid DataRecordId { get; }
        bool IsDraft { get; }
        bool IsTask { get; }
        string Title { get; }
        List<IDataField> RecordData { get; }
        void AttachDataFieldChangedEvent();
        Task DeleteAsync();
        Task SaveAsync();
        Task SendAsync();
        Task ChangeTitleAsync(string title);
    }
}
