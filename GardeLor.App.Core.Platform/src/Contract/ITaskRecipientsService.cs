namespace GardeLor.App.Core.Platform.Contract
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    #endregion

    /// <summary>
    /// Interface for managing task recipient
    /// </summary>
    public interface ITaskRecipientsService
    {
        /// <summary>
        /// Updates the data - update means, that a user will see updated data after its calling
        /// not cached data from database - updates also the database.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <returns></returns>
        Task<IEnumerable<Model.TaskRecipient>> UpdateAndGetAsync(Guid tokenId);

        /// <summary>
        /// Gets the cached data - usually faster than <see cref="UpdateAndGetAsync(Guid)"/>
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        /// <returns></returns>
        Task<IEnumerable<Model.TaskRecipient>> GetAsync(Guid tokenId);

        /// <summary>
        /// Updates the data - update means, that a user will see updated data after its calling
        /// not cached data from database - updates also the database - async update
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        Task UpdateAsync(Guid tokenId);

        /// <summary>
        /// Clears the cache of the given token recipients.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        Task ClearAsync(Guid tokenId);
        
        /// <summary>
        /// Checks whether a user could get the tasks.
        /// </summary>
        /// <param name="tokenId">The token identifier.</param>
        Task<bool> CanGetAsync(Guid tokenId);
    }
}
