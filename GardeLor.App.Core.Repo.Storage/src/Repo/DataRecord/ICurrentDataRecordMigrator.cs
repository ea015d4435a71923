/*
 * Declares one asynchronous step that migrates a persisted data record header belonging to the
 * given token.
 */
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    public interface ICurrentDataRecordMigrator
    {
        Task MigrateAsync(TokenDescriptor token, DataRecordHeaderPersistentModel dataRecord);
    }
}
