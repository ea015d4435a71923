using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.UI.Droid.Services;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// Host activity of SmapHostViewModel. Every fragment presented with that host (smap start,
    /// record lists, tasks, details, the form presenter and the brick detail pages) is placed in
    /// one of its frames, and its drawer holds the SmapMenuFragment. Activity results that no brick
    /// list is listening for yet (Android killed the app while the camera, the scanner or the
    /// contact picker was open) are kept until one attaches.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.AppTheme",
        ScreenOrientation = ScreenOrientation.UserPortrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    [MvxActivityPresentation]
    public class SmapActivity : MvxActivity<SmapHostViewModel>
    {
        /// <summary>
        /// The drawer fragments unlock it and bind their toolbar toggle to it; the other fragments
        /// lock it closed.
        /// </summary>
        public DrawerLayout? DrawerLayout { get; private set; }

        /// <summary>
        /// Text of a scan that came back with no scan waiting for it, so the dataset search that
        /// is rebuilt after the app was killed can take it as its search text.
        /// </summary>
        public string? BarCodeResult { get; private set; }

        /// <summary>
        /// Raised with every activity result; the brick lists subscribe when they attach.
        /// </summary>
        public event Action<UnhandledActivityResult>? ResultHandler;

        /// <summary>
        /// The last result that came back while nothing was subscribed; the first brick list to
        /// attach handles it and clears it.
        /// </summary>
        public UnhandledActivityResult? UnhandledResult { get; set; }

        /// <summary>
        /// Set by a brick list when one of its text fields takes the focus during the current
        /// touch; a touch that ends without it leaves text input, hiding the keyboard.
        /// </summary>
        public bool editTextGotFocus;

        protected override void OnCreate(Bundle? bundle)
        {
            // Android recreates this activity on its own after it killed the app (for example
            // while the camera was open), so setup is made sure of before the view model is
            // resolved.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_smap);

            DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
        }

        public void HideSoftKeyboard()
        {
            var focusedView = CurrentFocus;
            if (focusedView == null)
            {
                return;
            }

            var inputMethodManager = GetSystemService(InputMethodService) as InputMethodManager;
            inputMethodManager?.HideSoftInputFromWindow(focusedView.WindowToken, HideSoftInputFlags.None);
        }

        public override bool DispatchTouchEvent(MotionEvent? ev)
        {
            if (ev?.Action == MotionEventActions.Down)
            {
                editTextGotFocus = false;
            }

            var handled = base.DispatchTouchEvent(ev);

            // A tap outside the focused text field that gave no other field the focus ends the
            // input: the keyboard hides and the field loses the focus, which stores its value.
            if (ev?.Action == MotionEventActions.Up
                && !editTextGotFocus
                && CurrentFocus is EditText focusedEditText
                && !IsInside(focusedEditText, ev))
            {
                HideSoftKeyboard();
                focusedEditText.ClearFocus();
            }

            return handled;
        }

        private static bool IsInside(View view, MotionEvent ev)
        {
            var bounds = new Rect();
            view.GetGlobalVisibleRect(bounds);
            return bounds.Contains((int)ev.RawX, (int)ev.RawY);
        }

        /// <summary>
        /// An open drawer closes first; then the fragment on top may take the press (the drawer
        /// pages go back to the smap start page). With the smap's first page alone on the stack,
        /// Back leaves the smap and the smap list below shows again.
        /// </summary>
        public override void OnBackPressed()
        {
            if (DrawerLayout != null && DrawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                DrawerLayout.CloseDrawers();
                return;
            }

            if (SupportFragmentManager.Fragments.OfType<BaseFragment>().LastOrDefault() is { } topFragment
                && topFragment.OnBackPressed())
            {
                return;
            }

            if (SupportFragmentManager.BackStackEntryCount <= 1)
            {
                Finish();
                return;
            }

            base.OnBackPressed();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {
            // The base hands the result to a picture or contact pick that still waits for it.
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == BarcodeScannerService.ActivityResultRequestCode && resultCode == Result.Ok)
            {
                var scannedText = data?.Extras?.GetString(BarcodeScannerService.ActivityResultTextId);
                // A scan still waited for is finished here; only one whose caller is gone is kept.
                var scanWasWaited = Mvx.IoCProvider.Resolve<IBarcodeScannerService>() is BarcodeScannerService barcodeScannerService
                                    && barcodeScannerService.FinishScanFromActivityResult(data?.Extras);
                BarCodeResult = scanWasWaited ? null : scannedText;
            }

            var result = new UnhandledActivityResult(requestCode, resultCode, data);

            if (ResultHandler == null)
            {
                UnhandledResult = result;
                return;
            }

            ResultHandler(result);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // The bricks of a smap (camera, microphone, location, contacts) ask through the shared
            // PermissionService, which resolves the request waiting for these results.
            Mvx.IoCProvider.Resolve<PermissionService>().OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// An activity result as OnActivityResult received it.
        /// </summary>
        public class UnhandledActivityResult
        {
            public readonly int requestCode;
            public readonly Result resultCode;
            public readonly Intent? data;

            public UnhandledActivityResult(int requestCode, Result resultCode, Intent? data)
            {
                this.requestCode = requestCode;
                this.resultCode = resultCode;
                this.data = data;
            }
        }
    }
}
