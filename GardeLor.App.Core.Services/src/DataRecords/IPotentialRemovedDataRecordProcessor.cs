/*
 * Handles a batch of entries for data records that may have been removed, as one asynchronous
 * call.
 */
using GardeLor.App.Core.Model.Data.DataRecord;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.DataRecords
{
    public interface IPotentialRemovedDataRecordProcessor
    {
        Task ProcessAsync(IEnumerable<PotentialRemovedDataRecordEntry> potentialRemovedRecordEntries);
    }
}
