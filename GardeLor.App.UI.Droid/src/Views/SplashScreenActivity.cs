using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// The launcher. It shows the splash layout while MvvmCross runs Setup, then starts the app,
    /// whose AppStart navigates to the smap list (MainActivity). It also receives the app's own
    /// links, gardelor://gardelor.com/start?token=… and gardelor://gardelor.com/…?token=…&amp;secid=…
    /// (the scheme and host ProtocolParser reads), and hands each to the platform link handler,
    /// which opens or installs the smap.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.AppTheme.NoTitleBar.Fullscreen",
        MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.UserPortrait)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "gardelor",
        DataHost = "gardelor.com")]
    public class SplashScreenActivity : MvxSplashScreenActivity
    {
        public SplashScreenActivity() : base(Resource.Layout.SplashScreen)
        {
        }

        /// <summary>
        /// Runs once Setup has finished. The app is started only on the first launch; a link that
        /// arrives while the app runs is handled on top of whatever page is shown.
        /// </summary>
        protected override async Task RunAppStartAsync(Bundle? bundle)
        {
            await base.RunAppStartAsync(bundle);

            var link = Intent?.Data?.ToString();

            // The splash has done its part; the link handler works through the navigation
            // service and the top activity, not through this one.
            Finish();

            if (!string.IsNullOrEmpty(link))
            {
                await HandleLinkAsync(link);
            }
        }

        /// <summary>
        /// The link handler shows its own dialogs for links it cannot open or install; the toast
        /// is left for a link that is no URI at all and for failures the handler does not catch.
        /// </summary>
        private static async Task HandleLinkAsync(string link)
        {
            if (!Uri.TryCreate(link, UriKind.Absolute, out var uri))
            {
                ShowUriError();
                return;
            }

            try
            {
                await Mvx.IoCProvider.Resolve<IPlatformLinkHandler>().ExecuteUriAsync(uri);
            }
            catch (Exception ex)
            {
                Mvx.IoCProvider.Resolve<ILogService>()?.Error(ex);
                ShowUriError();
            }
        }

        private static void ShowUriError()
        {
            // The application context outlives this finished activity.
            new Handler(Looper.MainLooper).Post(() =>
                Toast.MakeText(Application.Context, Resource.String.splashscreen_uri_error, ToastLength.Long)?.Show());
        }
    }
}
