/*
 * Loads smap modules, packages and info for a smap token, and creates draft data records for a
 * token.
 */
using Autofac.Features.OwnedInstances;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.SmapContext;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Factories
{
    public interface ISmapLoader
    {
        /// <summary>
        /// Returns an Autofac Owned wrapper, so the caller must dispose it to release the module
        /// and its dependencies. The record id is optional.
        /// </summary>
        Task<Owned<ISmapModule>> CreateSmapModuleAsync(Guid smapTokenId, Guid? recordId);
        Task<JalrefenPackage> GetSmapPackageAsync(TokenDescriptor token);
        Task<SmapInfo> GetSmapInfoAsync(Guid smapTokenId);
        Task<Guid> CreateDraftDataRecordAsync(TokenDescriptor token);
    }
}
