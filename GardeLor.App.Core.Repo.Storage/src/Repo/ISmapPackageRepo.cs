using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    /// <summary>
    /// Interface to describe the repo that contains the app definition
    /// related to the Smap application.
    /// </summary>
    public interface ISmapPackageRepo
    {
        /// <summary>
        /// Returns the SmapPackage for the given tokenId.
        /// </summary>
        /// <returns>The SmapPackage task.</returns>
        /// <param name="token">TokenDescriptor.</param>
        Task<JalrefenPackage> GetAppDefinitionForTokenAsync(TokenDescriptor token);

        /// <summary>
        /// Deletes the SmapPackage based on the given SmapInfo snapshot.
        /// </summary>
        /// <returns>The task.</returns>
        /// <param name="smapInfo">Smap information.</param>
        Task DeleteSmapAsync(SmapInfo smapInfo);

        /// <summary>
        /// Deletes the versions.
        /// </summary>
        /// <returns>Delete task</returns>
        /// <param name="smapInfo">Smap information that contains the versions.</param>
        /// <param name="versionTokensToDelete">enumerable of versionTokens to delete.</param>
        Task DeleteVersions(SmapInfo smapInfo, IEnumerable<TokenDescriptor> versionTokensToDelete);

        /// <summary>
        /// Returns an list of all version based on the tokenId in SmapInfo. who should reside in the same folder.
        /// </summary>
        /// <param name="smapInfo">Smap information.</param>
        IList<TokenDescriptor> GetAllVersionTokensInFolder(SmapInfo smapInfo);

        /// <summary>
        /// Overload that takes a bare token id instead of a SmapInfo. isPreview defaults to false,
        /// which selects the non-preview versions.
        /// </summary>
        IList<TokenDescriptor> GetAllVersionTokensInFolder(System.Guid tokenId, bool isPreview = false);

        /// <summary>
        /// Writes the app to the disk
        /// </summary>
        /// <param name="smapPackageJObject">smap Package as jobject</param>
        Task<JalrefenPackage> WriteAsync(JObject smapPackageJObject);
    }
}
