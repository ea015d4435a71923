/*
 * Supplies Android device facts to shared code: screen size in pixels and inches, platform, model,
 * OS release, system language and a Firebase push token. Screen data comes from the window
 * manager's display metrics. The push token is read from the "Global" shared preferences when it
 * is present and non-empty; otherwise it is requested from Firebase Instance ID after Firebase is
 * initialized. Only the token path does asynchronous work, while the screen method wraps a
 * synchronous result in a completed task.
 */
using System;
using System.Threading.Tasks;

using AndroidX.Core.Content;

using Android.Content;
using Android.Gms.Extensions;
using Android.Runtime;
using Android.Util;
using Android.Views;

using Firebase;
using Firebase.Iid;

using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IDeviceInformationService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class DeviceInformationService : IDeviceInformationService
    {
        private const string FcmRegistrationTokenKey = "FCMRegistrationToken";

        public virtual Task<ScreenSize> GetScreenInformationAsync()
        {
            DisplayMetrics metrics = new DisplayMetrics();
            IWindowManager windowManager = Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            // If the window manager or default display is null, GetMetrics is skipped and the
            // metrics object is passed on unfilled.
            windowManager?.DefaultDisplay?.GetMetrics(metrics);

            double? diagonal = null;

            // The diagonal is computed only when both DPI values are non-zero; otherwise it stays
            // null. Example: 1080 x 1920 pixels at 440 dpi on both axes gives 2.45 by 4.36 inches,
            // so the diagonal is about 5.0 inches.
            if (Math.Abs(metrics.Ydpi) >= float.Epsilon && Math.Abs(metrics.Xdpi) >= float.Epsilon)
            {
                float heightInches = metrics.HeightPixels / metrics.Ydpi;
                float widthInches = metrics.WidthPixels / metrics.Xdpi;
                diagonal = Math.Sqrt(Math.Pow(widthInches, 2) + Math.Pow(heightInches, 2));
            }

            return Task.FromResult(new ScreenSize(metrics.HeightPixels, metrics.WidthPixels, diagonal));
        }

        public virtual PlatformEnum Platform => PlatformEnum.Android;

        public virtual string DeviceType => Android.OS.Build.Model;

        public string SystemVersion => Android.OS.Build.VERSION.Release;

        /// <summary>
        /// Below API level N the configuration exposes a single Locale; from N on, the first entry
        /// of the locale list is used. A null system resources or configuration object yields null.
        /// </summary>
        public string Language =>
            Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.N
                ? global::Android.Content.Res.Resources.System?.Configuration?.Locale?.ToString()
                : global::Android.Content.Res.Resources.System?.Configuration?.Locales.Get(0)?.ToString();

        public virtual async Task<string> GetPushRegistrationAsync(bool forceRecentPush = false) => await GetPushRegistrationInternal(forceRecentPush);

        async Task<string> GetPushRegistrationInternal(bool forceRecentPush)
        {
            Context context = global::Android.App.Application.Context;
            global::Android.Content.ISharedPreferences prefs = context.GetSharedPreferences("Global", FileCreationMode.Private);

            // The stored token is used unless forceRecentPush is set or the stored value is null
            // or empty; in those cases a fresh token is requested.
            if (prefs != null && prefs.Contains(FcmRegistrationTokenKey) && !forceRecentPush)
            {
                string fcmToken = prefs.GetString(FcmRegistrationTokenKey, null);
                if (!fcmToken.IsNullOrEmpty())
                {
                    Log.Info(nameof(DeviceInformationService), "using token from preferences");
                    return fcmToken;
                }
            }

            Log.Info(nameof(DeviceInformationService), "Getting new Token");
            FirebaseApp.InitializeApp(context);
            
            try
            {
                // An IOException from the Instance ID call is logged as a likely network problem
                // and turned into a null result; other exceptions propagate to the caller.
                IInstanceIdResult instanceTokenResult = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
                return instanceTokenResult.Token;
            }
            catch (Java.IO.IOException)
            {
                Log.Warn(nameof(DeviceInformationService), "Could not get InstanceId - no network?");
                return null;
            }
        }
    }
}
