/*
 * Hosts the account management screen as an MvvmCross activity bound to
 * AccountManagementViewModel. Its toolbar's up button closes the view model, and an add menu item
 * runs RegisterUserCommand. The add item is enabled only while the view model is not offline:
 * OnPrepareOptionsMenu sets its state and caches it, and while the activity is resumed a
 * subscription to IsOffline updates that cached item on the UI thread. Permission results are
 * forwarded to the shared PermissionService.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using GardeLor.App.Core.Runtime.ViewModel.Account;
using AndroidX.AppCompat.App;
using Android.Graphics;
using AndroidX.Core.Content;
using Acr.UserDialogs;
using GardeLor.App.UI.Droid.Extensions;
using AndroidX.AppCompat.Widget;
using GardeLor.App.Core.Runtime.ViewModel;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.WeakSubscription;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.UI.Droid.Services;
using System.ComponentModel;

namespace GardeLor.App.UI.Droid.Views
{
    [Activity(Label = "gardeLor AccountManagement", Theme = "@style/Theme.AppTheme", ScreenOrientation = ScreenOrientation.UserPortrait, Name = "gardelor.app.ui.droid.views.AccountManagementActivity")]
    public class AccountManagementActivity : MvxActivity<AccountManagementViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// Cached by OnPrepareOptionsMenu so the IsOffline handler can change its enabled state
        /// without rebuilding the menu; cleared in OnDestroy.
        /// </summary>
        private IMenuItem addAccountMenuItem;
        /// <summary>
        /// Kept in a field because an MvvmCross weak subscription stays active only while its
        /// returned object is referenced; created in OnResume and disposed in OnPause, so offline
        /// changes are handled only in the foreground.
        /// </summary>
        private MvxNamedNotifyPropertyChangedEventSubscription<bool> isOfflinePropertyChangedEventSubscription;
        internal const string PreferencesFileName = "Global";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The setup singleton is initialized before base.OnCreate, because the MvxActivity
            // base relies on it to create and attach the view model.
            MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton sing = MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
            sing.EnsureInitialized();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_toolbar);
            // Toast colours are static defaults, so this changes every later toast in the app, not
            // only toasts from this screen.
            Acr.UserDialogs.ToastConfig.DefaultBackgroundColor = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.gardeLorDarkGreen)).FromNative();
            Acr.UserDialogs.ToastConfig.DefaultMessageTextColor = System.Drawing.Color.White;

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar) ?? null;
            SetSupportActionBar(toolbar);
            // Shows the up arrow; its clicks reach OnClick through the navigation listener set
            // below.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            toolbar?.SetNavigationOnClickListener(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            isOfflinePropertyChangedEventSubscription = ViewModel.WeakSubscribe(() => ViewModel.IsOffline, InvalidateOptionsMenuIfVisible);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Disposing and clearing the token stops IsOffline updates while paused; OnResume
            // creates a fresh one.
            isOfflinePropertyChangedEventSubscription?.Dispose();
            isOfflinePropertyChangedEventSubscription = null;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            Mvx.IoCProvider.Resolve<PermissionService>().OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_add_brick, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            addAccountMenuItem = null;
        }
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Runs whenever the menu is shown or invalidated; the item starts enabled only when
            // online, and the cached reference is what later IsOffline changes update.
            IMenuItem menuItem = menu?.FindItem(Resource.Id.addBrick) ?? null;
            menuItem?.SetEnabled(!ViewModel.IsOffline);
            addAccountMenuItem = menuItem;
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // ExecuteAsync is not awaited; returning true marks the item as handled.
            if (item.ItemId == Resource.Id.addBrick)
            {
                ViewModel.RegisterUserCommand.ExecuteAsync();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void InvalidateOptionsMenuIfVisible(object o, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Ignores the change unless this activity type is the current top activity.
            if (Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.GetType() != typeof(AccountManagementActivity)){
                return;
            }

            // The property change may arrive off the UI thread, and menu items are changed on it.
            RunOnUiThread(() =>
            {
                bool enabled = !ViewModel.IsOffline;
                // A null cache means the menu has not been prepared yet; an item already in the
                // wanted state is left alone.
                if (addAccountMenuItem == null || addAccountMenuItem.IsEnabled == enabled)
                {
                    return;
                }
                addAccountMenuItem.SetEnabled(enabled);
            });
        }

        public void OnClick(View v)
        {
            // Toolbar up clicks land here and close the view model instead of using default up
            // navigation.
            ViewModel.CloseView();
        }
    }
}
