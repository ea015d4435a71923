/*
 * Base fragment for screens without the navigation drawer; each resume closes the hosting
 * SmapActivity's drawer and locks it closed.
 */
using MvvmCross.ViewModels;

using Android.Views;

using AndroidX.DrawerLayout.Widget;

namespace GardeLor.App.UI.Droid.Views
{
    public abstract class BaseNoDrawerFragment<TViewModel> : BaseFragment<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected SmapActivity SmapActivity => Activity as SmapActivity;

        public override void OnResume()
        {
            base.OnResume();
            SmapActivity?.DrawerLayout?.CloseDrawers();
            SmapActivity?.DrawerLayout?.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
        }
    }
}
