/*
 * Contract for installing a smap from a store page result, from a token id with or without a
 * security id, or from a token descriptor, and for retrying an installation by token id.
 */
using GardeLor.App.Core.Model.Parameter;
using GardeLor.App.Core.Model.SmapToken;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.SmapLifeCycle
{
    public interface ISmapInstallService
    {
        Task InstallAsync(StorePageResult installStorePageResult);
        Task InstallAsync(Guid tokenId, string securityId);
        Task InstallAsync(Guid tokenId);
        Task InstallAsync(TokenDescriptor token, string securityId = "");
        Task RetryInstallationAsync(Guid tokenId);
    }
}
