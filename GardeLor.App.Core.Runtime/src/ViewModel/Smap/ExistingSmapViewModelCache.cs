/*
 * Keeps at most one existing-smap view model, which is shared by everything that resolves this
 * singleton, and replaces it whenever a different token id is requested. GetAsync and UnloadCached
 * run inside a critical section on this object, while GetCurrent reads the cache without taking
 * it. Every assignment to the cache raises SmapChanged, so a replacement raises it twice: once
 * when the cache is cleared to null and once for the new instance.
 */
using System;
using System.Threading.Tasks;
using Autofac.Features.OwnedInstances;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap
{
    [Service(typeof(IExistingSmapViewModelCache), ServiceBehaviour.Singleton)]
    public class ExistingSmapViewModelCache : IExistingSmapViewModelCache
    {
        private readonly ISmapLoader smapLoader;
        private readonly ExistingSmapViewModel.Factory smapFactory;
        private Owned<IExistingSmapViewModel> cachedSmapViewModel;

        public ExistingSmapViewModelCache(ISmapLoader smapLoader, ExistingSmapViewModel.Factory smapFactory)
        {
            smapLoader.ThrowIfNull(nameof(smapLoader));
            smapFactory.ThrowIfNull(nameof(smapFactory));
            
            this.smapLoader = smapLoader;
            this.smapFactory = smapFactory;
        }

        public event EventHandler SmapChanged;

        private Owned<IExistingSmapViewModel> CachedSmapViewModel
        {
            get => cachedSmapViewModel;
            set
            {
                cachedSmapViewModel = value;
                OnSmapChanged();
            }
        }

        public IExistingSmapViewModel GetCurrent()
            => CachedSmapViewModel?.Value;

        public async Task<IExistingSmapViewModel> GetAsync(Guid smapTokenId)
        {
            using (await CriticalSection.CreateAsync(this))
            {
                // An empty cache also counts as a mismatch, because the null-propagated id never
                // equals a Guid. Calling with id A twice returns the same instance, while calling
                // with B afterwards disposes A's view model and builds a new one.
                if (CachedSmapViewModel?.Value?.Token?.TokenId != smapTokenId)
                {
                    // The old view model is disposed and cleared before loading, so if loading
                    // throws, nothing stays cached.
                    CachedSmapViewModel?.Dispose();
                    CachedSmapViewModel = null;
                    
                    CachedSmapViewModel = await CreateSmapViewModelAsync(smapTokenId);
                }

                return CachedSmapViewModel.Value;
            }
        }

        private async Task<Owned<IExistingSmapViewModel>> CreateSmapViewModelAsync(Guid smapTokenId)
        {
            // An exception from the loader propagates unchanged, and only failures of the factory
            // are wrapped.
            var smapInfo = await smapLoader.GetSmapInfoAsync(smapTokenId).ConfigureAwait(false);
            try
            {
                return smapFactory(smapInfo);
            }
            catch (System.Exception e)
            {
                throw new SmapReadException("Could not load ExistingSmapViewModel.", e);
            }
        }

        public async Task UnloadCached()
        {
            using (await CriticalSection.CreateAsync(this))
            {
                // Disposing the Owned wrapper releases the view model, and through it the preview
                // connection and update controller.
                CachedSmapViewModel?.Dispose();
                CachedSmapViewModel = null;
            }
        }

        protected virtual void OnSmapChanged()
        {
            SmapChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
