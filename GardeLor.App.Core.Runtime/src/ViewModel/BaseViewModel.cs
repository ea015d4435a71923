/*
 * Three base view models cover views with no parameter, with a navigation parameter, and with a
 * parameter plus a result. Each one keeps the injected navigation service, and CloseView closes
 * the view model through that service; CloseView is virtual so subclasses can override it.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public abstract class BaseViewModel : MvxViewModel, IClosableViewModel
    {
        protected IMvxNavigationService NavigationService { get; }

        protected BaseViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public virtual void CloseView() => NavigationService.Close(this);
    }

    public abstract class BaseViewModel<TNavigationObject> : MvxViewModel<TNavigationObject>, IClosableViewModel
    {
        protected IMvxNavigationService NavigationService { get; }

        protected BaseViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public virtual void CloseView() => NavigationService.Close(this);
    }

    public abstract class BaseViewModel<TNavigationObject, TResult> : MvxViewModel<TNavigationObject, TResult>,
        IClosableViewModel
    {
        protected IMvxNavigationService NavigationService { get; }

        protected BaseViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public virtual void CloseView() => NavigationService.Close(this);
    }
}
