/*
 * Contract for synchronizing the runtime, returning the resulting RuntimeInstance, and resetting
 * the synchronization state.
 */
using GardeLor.App.Core.Model;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue
{
    public interface IRuntimeSyncService
    {
        Task<RuntimeInstance> SynchronizeAsync();
        void ResetSyncState();
    }
}
