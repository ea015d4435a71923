/*
 * Contract for a smap's lifecycle: beginning and finishing installation, the update-download
 * steps, executing an update, deleting or removing a token, and setting or clearing its errors.
 * SmapUpdateJobRunner calls BeginUpdateDownloadAsync first and then either
 * CancelUpdateDownloadAsync with the token id or EndUpdateDownloadAsync with the downloaded
 * package.
 */
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapErrors;
using GardeLor.App.Core.Model.SmapToken;
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Parameter;

namespace GardeLor.App.Core.Services.Queue.SmapLifeCycle
{
    public interface ISmapLifecycleManager
    {
        Task BeginInstallationAsync(IDescribeSmap token, string securityId = "");
        Task BeginInstallationAsync(StorePageResult storePageResult);
        Task BeginUpdateDownloadAsync(Guid tokenId);
        Task CancelUpdateDownloadAsync(Guid tokenId);                        
        Task DeleteAsync(Guid tokenId);
        Task EndUpdateDownloadAsync(JalrefenPackage smapPackage);
        Task<bool> ExecuteUpdateAsync(Guid tokenId);
        Task FinishInstallationAsync(JalrefenPackage smapPackage);        
        Task RemoveAsync(Guid tokenId);
        Task ResetErrorsAsync(Guid tokenId);
        /// <summary>
        /// Generic over the error type so a caller can set or clear one specific AbstractSmapError
        /// kind, as the update runner does for client-outdated and licence errors.
        /// </summary>
        Task SetErrorAsync<TError>(Guid tokenId, TError error) where TError : AbstractSmapError;
        Task UnSetErrorAsync<TError>(Guid tokenId) where TError : AbstractSmapError;
    }
}
