/*
 * Contract for uploading a locally stored data record under a token and returning the resulting
 * DataRecord. It exposes the upload in progress and raises events when that upload changes and
 * when a record completes.
 */
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.SmapToken;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    public interface IDataRecordUploader
    {
        event EventHandler<Guid> DataRecordCompleted;
        event EventHandler<DataRecordUpload> ActiveUploadChanged;
        DataRecordUpload ActiveUpload { get; }
        Task<DataRecord> UploadAsync(TokenDescriptor token, Guid localRecordId);
    }
}
