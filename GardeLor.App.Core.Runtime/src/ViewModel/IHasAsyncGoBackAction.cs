/*
 * Lets a view model run an awaitable action when going back.
 */
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public interface IHasAsyncGoBackAction
    {
        Task ExecuteGoBackActionAsync();
    }
}
