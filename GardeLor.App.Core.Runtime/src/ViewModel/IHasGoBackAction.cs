/*
 * Lets a view model run a synchronous action when going back.
 */
namespace GardeLor.App.Core.Runtime.ViewModel
{
    public interface IHasGoBackAction
    {
        void ExecuteGoBackAction();
    }
}
