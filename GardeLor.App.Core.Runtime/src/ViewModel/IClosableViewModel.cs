/*
 * MvvmCross view model that can close its own view on request.
 */
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public interface IClosableViewModel : IMvxViewModel
    {
        void CloseView();
    }
}
