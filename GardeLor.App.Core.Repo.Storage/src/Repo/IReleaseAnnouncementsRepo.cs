/*
 * Declares asynchronous reading of the ids of shown release announcements, and writing of either
 * one id or several ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    public interface IReleaseAnnouncementsRepo
    {
        Task<IEnumerable<Guid>> ReadShownIdsAsync();

        Task WriteShownIdAsync(Guid notificationId);

        Task WriteShownIdsAsync(IEnumerable<Guid> newIds);
    }
}
