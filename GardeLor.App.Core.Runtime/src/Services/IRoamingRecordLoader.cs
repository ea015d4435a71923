/*
 * Loads roaming records; the awaitable task carries no result.
 */
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.Services
{
    public interface IRoamingRecordLoader
    {
        Task LoadAsync();
    }
}
