/*
 * Serves existing smap view models by token id, exposes the current one, unloads cached ones and
 * raises SmapChanged.
 */
using GardeLor.App.Core.Model.SmapToken;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap
{
    public interface IExistingSmapViewModelCache
    {
        event EventHandler SmapChanged;

        IExistingSmapViewModel GetCurrent();

        Task<IExistingSmapViewModel> GetAsync(Guid smapTokenId);

        Task UnloadCached();
    }
}
