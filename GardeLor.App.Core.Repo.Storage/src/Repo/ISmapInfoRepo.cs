using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GardeLor.App.Core.Model;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    /// <summary>
    /// Interface to describe the repo that contains the generic smap information.
    /// </summary>
    public interface ISmapInfoRepo
    {
        /// <summary>
        /// Add the given SmapInfo to the repo.
        /// </summary>
        /// <param name="smapInfo"><see cref="SmapInfo"/>Smap information to add.</param>
        Task AddAsync(SmapInfo smapInfo);

        /// <summary>
        /// Remove an added SmapInfo from the repo.
        /// </summary>
        /// <param name="smapInfo"><see cref="SmapInfo"/>Smap information to remove.</param>
        Task RemoveAsync(SmapInfo smapInfo);

        /// <summary>
        /// Returns the smapInfo for the given tokenId.
        /// </summary>
        /// <returns>Task with SmapInfo or null result.</returns>
        /// <param name="tokenId">Token identifier.</param>
        Task<SmapInfo> GetAsync(Guid tokenId);

        /// <summary>
        /// Gets all known SmapInfos.
        /// </summary>
        /// <returns>Task with enumerable of SmapInfo.</returns>
        Task<IEnumerable<SmapInfo>> GetAllAsync();

        /// <summary>
        /// Saves all changes to disk.
        /// </summary>
        /// <returns>The async.</returns>
        Task SaveAsync();
    }
}
