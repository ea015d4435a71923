/*
 * Navigates to the main page or to a token's smap, and reports success as a bool.
 */
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Navigation
{
    public interface IPageNavigator
    {
        Task<bool> ToMainPageAsync();
        Task<bool> ToSmapAsync(Guid tokenId);
    }
}
