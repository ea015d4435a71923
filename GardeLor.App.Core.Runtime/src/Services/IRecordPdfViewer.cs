/*
 * Uploads a record entry and shows it as a PDF, as one awaitable step.
 */
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;

namespace GardeLor.App.Core.Runtime.Services
{
    public interface IRecordPdfViewer
    {
        Task UploadAndShowAsync(IDataRecordEntry recordEntry);
    }
}
