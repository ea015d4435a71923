/*
 * Ensures a record entry is assigned to this runtime or changes its device, each call yielding a
 * bool; one overload takes an askUser flag.
 */
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;

namespace GardeLor.App.Core.Runtime.Services
{
    public interface IRoamingRecordLock
    {
        Task<bool> EnsureRecordIsAssignedToRuntimeAsync(IDataRecordEntry recordEntry);
        Task<bool> ChangeDeviceAsync(IDataRecordEntry recordEntry);
        Task<bool> ChangeDeviceAsync(IDataRecordEntry recordEntry, bool askUser);
    }
}
