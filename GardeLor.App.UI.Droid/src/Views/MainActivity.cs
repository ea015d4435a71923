/*
 * Hosts the main page. It completes MvvmCross setup before the base creation, inflates the main
 * layout, and sets the user-dialogs toast defaults to the theme accent color with white text. On
 * every resume it deletes one obsolete key from the "Global" shared preferences file. Permission
 * results are passed on to the PermissionService resolved from the IoC container.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.UI.Droid.HelperViewModels;
using GardeLor.App.UI.Droid.Services;
using System;
using Color = Android.Graphics.Color;

namespace GardeLor.App.UI.Droid.Views
{
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.AppTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.UserPortrait)]
    public class MainActivity : MvxActivity<MainPageViewModel>
    {
        /// <summary>
        /// Name of the private shared preferences file; being internal, it can be used anywhere in
        /// this assembly.
        /// </summary>
        internal const string PreferencesFileName = "Global";

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(this.ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.vie_main);

            var colorAccent = new Color(ContextCompat.GetColor(this, Resource.Color.AppThemeAccentColor));
            // The Android color is copied channel by channel, alpha included, into the
            // System.Drawing.Color type that the toast configuration takes.
            ToastConfig.DefaultBackgroundColor = System.Drawing.Color.FromArgb(colorAccent.A, colorAccent.R, colorAccent.G, colorAccent.B);
            ToastConfig.DefaultMessageTextColor = System.Drawing.Color.White;
        }

        protected override void OnResume()
        {
            // Runs on every resume; removing a key that is already gone leaves the file unchanged,
            // so repeat runs do no harm.
            RemoveObsoletePrefs();
            base.OnResume();
        }

        private void RemoveObsoletePrefs()
        {
            try
            {
                GetSharedPreferences(PreferencesFileName, FileCreationMode.Private)?.Edit()?.Remove("LargeDeviceDialogShown")?.Commit();
            }
            catch (Exception ex)
            {
                // Any failure is only written to the console, so the resume still goes ahead.
                System.Console.WriteLine(ex);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // The base method is not called; the result goes only to the PermissionService.
            MvvmCross.Mvx.IoCProvider.Resolve<PermissionService>().OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
