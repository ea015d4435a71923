/*
 * Empty MvvmCross view model, registered as a singleton service.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.UI.Droid.HelperViewModels
{
    [Service(typeof(MainPageViewModel), ServiceBehaviour.Singleton)]
    public class MainPageViewModel : MvxViewModel
    {
    }
}
