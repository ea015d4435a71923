/*
 * Keeps one loaded smap module for the whole app and reuses it while the requested token and
 * record match. GetOrCreateAsync and GetSmapModuleAsync run inside a critical section created for
 * this cache. On a miss the loader builds a new owned module, which replaces the previous one
 * after it is disposed. Forget disposes the cached module and drops it.
 */
using System;
using System.Threading.Tasks;
using Autofac.Features.OwnedInstances;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.SmapContext
{
    /// <summary>
    /// Registered as a singleton, so every caller shares the one cached module.
    /// </summary>
    [Service(typeof(ISmapModuleCache), ServiceBehaviour.Singleton)]
    public class SmapModuleCache : ISmapModuleCache
    {
        private readonly ISmapLoader smapLoader;

        /// <summary>
        /// Holds the Owned wrapper so that disposing it releases the module together with its
        /// container lifetime.
        /// </summary>
        private Owned<ISmapModule> cachedSmapModule;

        public SmapModuleCache(ISmapLoader smapLoader)
        {
            if (smapLoader == null)
            {
                throw new ArgumentNullException(nameof(smapLoader));
            }

            this.smapLoader = smapLoader;
        }

        public async Task<ISmapModule> GetOrCreateAsync(Guid smapTokenId, Guid? recordId = default(Guid?))
        {
            // Guid.Empty is treated as no record, which GetCached matches against any record.
            if (recordId == Guid.Empty)
            {
                recordId = default(Guid?);
            }

            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                var smapModule = GetCached(smapTokenId, recordId);
                // Lookup and load share one critical section, so concurrent callers cannot both
                // miss and load the same token.
                return smapModule != null ? smapModule : await CreateSmapModuleAsync(smapTokenId, recordId).ConfigureAwait(false);
            }
        }

        public async Task<ISmapModule> GetSmapModuleAsync()
        {
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                // Never loads; it throws when nothing is cached, for example after Forget.
                return cachedSmapModule?.Value ?? throw new SmapReadException(AppResources.Error_OnLoading_SmapContext);
            }
        }

        public void Forget()
        {
            cachedSmapModule?.Dispose();
            cachedSmapModule = null;
        }

        private ISmapModule GetCached(
            Guid smapTokenId,
            Guid? recordId)
        {
            var smapModule = cachedSmapModule?.Value;
            // With no recordId, any cached module for the same token is reused, even one bound to
            // a record. For example, with token A and record R cached: (A, null) hits, while (A,
            // S) and (B, R) miss, as does (A, R) when Data is null.
            if (smapModule == null ||
                smapModule.Token.TokenId != smapTokenId ||
                recordId != null && smapModule.Data?.DataRecordId != recordId)
            {
                return null;
            }

            return smapModule;
        }

        private async Task<ISmapModule> CreateSmapModuleAsync(Guid smapTokenId, Guid? recordId = null)
        {
            try
            {
                var loaded = await smapLoader.CreateSmapModuleAsync(smapTokenId, recordId).ConfigureAwait(false);

                // The old module is disposed only after the load succeeds, so a failed load leaves
                // the previous cache in place.
                cachedSmapModule?.Dispose();
                cachedSmapModule = loaded;

                return loaded.Value;
            }
            catch (System.Exception e)
            {
                // Every failure is rethrown as SmapReadException with the localized message and
                // the original as inner exception.
                throw new SmapReadException(AppResources.Error_OnLoading_SmapContext, e);
            }
        }
    }
}
