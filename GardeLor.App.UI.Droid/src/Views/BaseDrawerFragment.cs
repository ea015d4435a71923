/*
 * Base fragment for screens that show the smap navigation drawer. On view creation it attaches a
 * drawer toggle to the hosting SmapActivity's drawer layout and toolbar. On resume it closes and
 * unlocks the drawer. In a posted callback it then aligns the view model with the menu fragment's
 * active smap token and lets the subclass mark its menu entry. Back presses pop the back stack
 * down to the start fragment entry when one exists.
 */
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;

using Android.OS;
using Android.Views;

using MvvmCross;
using MvvmCross.Platforms.Android.Views.AppCompat;

using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Shared;

using System;
using System.Linq;

namespace GardeLor.App.UI.Droid.Views
{
    public abstract class BaseDrawerFragment<T> : BaseFragment<T>
        where T : class, MvvmCross.ViewModels.IMvxViewModel, IHaveSmapMenuViewModel
    {
        private MvxActionBarDrawerToggle drawerToggle;

        private SmapActivity SmapActivity => Activity as SmapActivity;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Without a toolbar there is no up indicator and no toggle. The toggle also requires
            // the host activity to be a SmapActivity.
            if (Toolbar == null)
            {
                return view;
            }

            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            if (SmapActivity == null)
            {
                return view;
            }

            drawerToggle = new MvxActionBarDrawerToggle(
                SmapActivity,
                SmapActivity?.DrawerLayout,
                Toolbar,
                Resource.String.drawer_open,
                Resource.String.drawer_close
            );
            // Opening the drawer hides the soft keyboard.
            drawerToggle.DrawerOpened += (_, _) => SmapActivity?.HideSoftKeyboard();
            drawerToggle.DrawerIndicatorEnabled = true;

            SmapActivity.DrawerLayout?.AddDrawerListener(drawerToggle);
            // SyncState matches the toggle's icon to whether the drawer is currently open or
            // closed.
            drawerToggle.SyncState();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            SmapActivity?.DrawerLayout?.CloseDrawers();

            SmapActivity?.DrawerLayout?.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
            // Posting runs this later on the main thread, after the current resume. By then the
            // fragment manager or view model can be null, hence the early return.
            new Handler().Post(() =>
            {
                if (FragmentManager == null
                    || ViewModel == null)
                {
                    return;
                }

                // The menu fragment's view model tells which smap token is currently active.
                var viewModel = (FragmentManager.Fragments
                        .SingleOrDefault(f => f is SmapMenuFragment) as SmapMenuFragment)
                    ?.ViewModel;
                if (viewModel == null)
                {
                    // If the menu was not loaded, the view was active on App startup (e.g. Smap is selected and first loading activity and pulled from the stack while onResume of ViewModel route)
                    ViewModel.InitializeMenuAsync();
                }
                else if (viewModel.SmapTokenId != ViewModel.SmapTokenId)
                {
                    // If the active smap is not fitting to the selected active smap... re-initialize ViewModel
                    ViewModel.SmapTokenId = viewModel.SmapTokenId;
                    // Initialize is started through Async.Run with the label OnResume and is not
                    // awaited here.
                    Async.Run(ViewModel.Initialize(), "OnResume");
                }

                if (Activity.SupportFragmentManager.Fragments
                        .SingleOrDefault(f => f?.GetType() == typeof(SmapMenuFragment)) is SmapMenuFragment fragment)
                {
                    SetActiveMenuEntry(fragment);
                }
            });
        }

        public override bool OnBackPressed()
        {
            if (SmapActivity == null)
            {
                return false;
            }

            var supportFragmentManager = SmapActivity.SupportFragmentManager;
            var positionOfStartFragment = GetPositionOfStartFragment(supportFragmentManager);

            if (positionOfStartFragment == null)
            {
                return false;
            }

            // Already at the start fragment: returning false reports the back press as not
            // handled.
            if (positionOfStartFragment == supportFragmentManager.BackStackEntryCount - 1)
            {
                return false;
            }

            // Example: with five entries and the start fragment at index 1, three pops run (count
            // 5, 4, 3), leaving it on top at index 1.
            while (positionOfStartFragment < supportFragmentManager.BackStackEntryCount - 1)
            {
                supportFragmentManager.PopBackStackImmediate();
            }

            return true;
        }

        private static int? GetPositionOfStartFragment(FragmentManager fragmentManager)
        {
            int? positionOfStartFragment = null;
            // Scans from the top down without stopping, so the value kept is the lowest matching
            // index, the earliest start fragment entry. Returns null when no entry has that name.
            for (int i = fragmentManager.BackStackEntryCount - 1; i >= 0; i--)
            {
                if (fragmentManager.GetBackStackEntryAt(i).Name == "gardelor.app.ui.droid.views.SmapStartFragment")
                {
                    positionOfStartFragment = i;
                }
            }

            return positionOfStartFragment;
        }

        /// <summary>
        /// Called from the posted resume callback with the attached menu fragment.
        /// </summary>
        public abstract void SetActiveMenuEntry(SmapMenuFragment smapMenuFragment);
    }
}
