/*
 * Shows release announcements; callers await the returned task.
 */
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ReleaseAnnouncements
{
    public interface IReleaseAnnouncementsPresenter
    {
        Task ShowAsync();
    }
}
