/*
 * Runs an optional callback each time the host view appears, after the base view model's own
 * appearance handling.
 */
using System;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    [Service(typeof(SmapHostViewModel))]
    public class SmapHostViewModel : BaseViewModel
    {
        public SmapHostViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public Action ViewAppearedCallback { get; set; }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Null until a caller assigns it, then skipped.
            ViewAppearedCallback?.Invoke();
        }
    }
}
