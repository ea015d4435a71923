/*
 * Reports whether a stored data record holds any faulty value. It loads the record by token and id
 * through the injected data record service and checks the record's data for entries marked faulty,
 * keeping no state beyond that service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    [Service(typeof(IDataRecordInspector), ServiceBehaviour.Singleton)]
    public class DataRecordInspector : IDataRecordInspector
    {
        private readonly IDataRecordService dataRecordService;

        public DataRecordInspector(IDataRecordService dataRecordService)
        {
            this.dataRecordService = dataRecordService.EnsureNotNull(nameof(dataRecordService));
        }

        public async Task<bool> HasFaultyValuesAsync(TokenDescriptor jalrefenToken, Guid dataRecordId)
        {
            jalrefenToken.EnsureNotNull(nameof(jalrefenToken));

            var dataRecord = await this.dataRecordService.GetAsync(jalrefenToken, dataRecordId);

            // Any() stops at the first faulty entry, so this is true as soon as one exists and
            // false when none do.
            return dataRecord.Data.EnsureNotNull().GetAllWithFaultyValue().Any();
        }
    }
}
