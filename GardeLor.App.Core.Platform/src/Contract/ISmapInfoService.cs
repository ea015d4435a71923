namespace GardeLor.App.Core.Platform.Contract
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GardeLor.App.Core.Model;

    #endregion

    /// <summary>
    /// Interface handling smap header data (global device and profile specific information fo the smap)
    /// </summary>
    public interface ISmapInfoService
    {
        /// <summary>
        /// Gets the information for the specified smap token Id, but only if there is an installed smap with the given
        /// tokenId.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <returns></returns>
        Task<SmapInfo> GetAlreadyInstalledAsync(Guid tokenId);

        /// <summary>
        /// Gets the information for the specified smap token Id.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <returns></returns>
        Task<SmapInfo> GetAsync(Guid tokenId);

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<SmapInfo>> GetAllAsync();

        /// <summary>
        /// Sets the first opening at.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <returns></returns>
        Task SetWasAlreadyOpenedByUserAsync(Guid tokenId);

        /// <summary>
        /// Sets the open server tasks count.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <param name="openServerTasksCount">The open server tasks count.</param>
        /// <returns></returns>
        Task SetOpenServerTasksCountAsync(Guid tokenId, int openServerTasksCount);


        /// <summary>
        /// Sets the open local tasks count.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <param name="openLocalTasksCount">The open local tasks count.</param>
        /// <returns></returns>
        Task SetOpenLocalTasksCountAsync(Guid tokenId, int openLocalTasksCount);

        /// <summary>
        /// Sets local tasks count.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <param name="localTasksCount">Local tasks count</param>
        /// <returns></returns>
        Task SetLocalTasksCountAsync(Guid tokenId, int localTasksCount);
    }
}
