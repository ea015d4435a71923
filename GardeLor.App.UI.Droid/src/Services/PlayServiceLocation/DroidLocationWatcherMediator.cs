/*
 * Supplies location updates to core code. At construction it picks the fused Play Services watcher
 * when Google Play Services is available, and the plain Android watcher otherwise. StartAsync
 * first requests coarse and fine location permission. If either is refused, it shows a toast and
 * throws a PermissionDenied location exception without starting anything. Otherwise it starts the
 * chosen watcher, whose updates and errors are passed on through the Location and Error events.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Location.Fused;
using MvvmCross.Plugin.Location.Platforms.Android;
using GardeLor.App.Core.Services.BrickWorker.Location;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;
using Application = Android.App.Application;
using Color = System.Drawing.Color;
using Resource = GardeLor.App.UI.Droid.Resource;

namespace GardeLor.App.UI.Droid.Services.PlayServiceLocation
{
    [Service(typeof(ILocationWatcher), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public sealed class DroidLocationWatcherMediator : ILocationWatcher
    {
        public const int LocationRequestId = 3;

        private readonly MvvmCross.Plugin.Location.MvxLocationWatcher locationWatcher;
        private Context            _context;
        private IMvxLog            mvxLog;

        /// <summary>
        /// The context and the log are resolved from the IoC container on first use and cached.
        /// </summary>
        private Context Context => _context ??= Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext;
        public IMvxLog MvxLog => mvxLog ??= Mvx.IoCProvider.Resolve<IMvxLog>();

        public DroidLocationWatcherMediator()
        {
            var googleApi = Android.Gms.Common.GoogleApiAvailability.Instance;
            // The choice is made once per instance, and the watcher type never changes afterwards.
            if (googleApi.IsGooglePlayServicesAvailable(Context) == Android.Gms.Common.ConnectionResult.Success)
            {
                MvxLog.Trace("Using PlayService for Location");
                this.locationWatcher = new MvxAndroidFusedLocationWatcher();
            }
            else
            {
                MvxLog.Trace("Using Android Native for Location");
                this.locationWatcher = new MvvmCross.Plugin.Location.Platforms.Android.MvxAndroidLocationWatcher();
            }
        }

        public event Action<MvxGeoLocation> Location;
        public event Action<MvxLocationError> Error;

        public async Task StartAsync(MvxLocationOptions options)
        {
            // ConfigureAwait(true) resumes on the captured context, so the watcher is started back
            // on the caller's thread.
            var hasPermissions = await RequestPermissionsAsync().ConfigureAwait(true);
            if (!hasPermissions)
            {
                // A refusal surfaces as an MvxLocationException with PermissionDenied, and the
                // watcher is not started.
                throw new MvxLocationException(new MvxLocationError(MvxLocationErrorCode.PermissionDenied));
            }

            // OnLocation and OnError read the events on every call, so handlers attached after
            // Start still receive later updates.
            this.locationWatcher.Start(options, OnLocation, OnError);
        }

        public void Stop()
        {
            this.locationWatcher.Stop();
        }

        private static async Task<bool> RequestPermissionsAsync()
        {
            var permissionResult =
                await Mvx.IoCProvider.Resolve<PermissionService>().RequestPermissionAsync(Manifest.Permission.AccessCoarseLocation,
                                                                                          Manifest.Permission.AccessFineLocation);
            // Both location permissions must be granted.
            if (permissionResult.All(p => p.Value == PermissionService.PermissionStatus.Granted))
            {
                return true;
            }
            
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // The rationale flag is true if either permission would still prompt. It selects the
            // gps_permission_denied text; otherwise gps_permission_request_manual is used.
            var shouldShowRequestPermissionRationale = ActivityCompat.ShouldShowRequestPermissionRationale(activity,
                                                                                                            Manifest.Permission.AccessCoarseLocation) ||
                                                       ActivityCompat.ShouldShowRequestPermissionRationale(activity,
                                                                                                           Manifest.Permission.AccessFineLocation);
            // If the activity has no resources, the toast text is empty.
            var message =
                shouldShowRequestPermissionRationale
                    ? activity.Resources?.GetString(Resource.String.gps_permission_denied)
                      ?? ""
                    : activity.Resources?.GetString(Resource.String.gps_permission_request_manual)
                      ?? "";

            // The toast background is the colorToast resource, converted from a packed ARGB int.
            var toastConfig = new ToastConfig(message)
            {
                BackgroundColor = Color.FromArgb(
                    ContextCompat.GetColor(Application.Context, Resource.Color.colorToast)),
                MessageTextColor = Color.White,
            };

            UserDialogs.Instance.Toast(toastConfig);

            return false;
        }

        public void Dispose()
        {
            // Only a context that was actually resolved gets disposed.
            this._context?.Dispose();
        }

        private void OnLocation(MvxGeoLocation location)
        {
            Location?.Invoke(location);
        }

        private void OnError(MvxLocationError error)
        {
            Error?.Invoke(error);
        }
    }
}
