/*
 * Fills in a missing title on a task record in place. For a non-null token and record whose type
 * is Task and whose title is null or whitespace, the injected generator produces the title from
 * the token and the record's creation date. Other record types, and tasks that already have a
 * title, are left untouched.
 */
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Repo.Storage.Repo.DataRecord
{
    [Service(typeof(ICurrentDataRecordMigrator))]
    public class CurrentDataRecordMigrator : ICurrentDataRecordMigrator
    {
        private readonly IDataRecordTitleGenerator dataRecordTitleGenerator;

        public CurrentDataRecordMigrator(IDataRecordTitleGenerator dataRecordTitleGenerator)
        {
            if(dataRecordTitleGenerator == null)
            {
                throw new System.ArgumentNullException(nameof(dataRecordTitleGenerator));
            }

            this.dataRecordTitleGenerator = dataRecordTitleGenerator;
        }

        public async Task MigrateAsync(TokenDescriptor token, DataRecordHeaderPersistentModel dataRecord)
        {
            if (token == null)
            {
                throw new System.ArgumentNullException(nameof(token));
            }

            if (dataRecord == null)
            {
                throw new System.ArgumentNullException(nameof(dataRecord));
            }


            // Only tasks are migrated: a Task titled " " gets a generated title, while one titled
            // "Groceries" keeps it.
            if (dataRecord.RecordType == RecordTypeEnum.Task 
             && dataRecord.Title.IsNullOrWhiteSpace())
            {
                dataRecord.Title = await this.dataRecordTitleGenerator.GenerateAsync(token, dataRecord.CreatedDate).ConfigureAwait(false);
            }
        }
    }
}
