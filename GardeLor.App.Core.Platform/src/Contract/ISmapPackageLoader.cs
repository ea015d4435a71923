using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Jobs;

namespace GardeLor.App.Core.Platform.Contract;

using System;
using System.Threading.Tasks;

/// <summary>
/// Interface for loading Smap packages from the server (or licence endpoint)
/// </summary>
public interface ISmapPackageLoader
{
    /// <summary>
    /// Downloads the smap package and forces an update
    /// </summary>
    /// <param name="job">The license</param>
    /// <returns></returns>
    Task<JalrefenPackage> DownloadSmapPackageAsync(ITokenRelevantJob job);

    /// <summary>
    /// Uninstalls the specified smap
    /// </summary>
    /// <param name="tokenId">The token identifier.</param>
    /// <returns></returns>
    Task UninstallAsync(Guid tokenId);

    /// <summary>
    /// Downloads the assets for the specified using the ID and the server from the smap package file
    /// </summary>
    /// <param name="package">The package.</param>
    /// <returns></returns>
    Task<bool> DownloadAssetsAsync(JalrefenPackage package);
}
