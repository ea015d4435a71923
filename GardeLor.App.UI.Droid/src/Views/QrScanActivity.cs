/*
 * An activity that hosts a ZXing scanner fragment and returns the first acceptable code. Static
 * properties set its options and texts before it starts. Each scan is checked against
 * ValidationPattern: a match finishes with Result.Ok and the text in the "qrResult" extra, and a
 * mismatch shows an error toast while scanning goes on. The activity also manages the torch menu
 * item, a camera permission result and an autofocus loop every 2000 ms. OnPause and CancelScan
 * stop that loop, and a cancel finishes with Result.Canceled.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using ZXing.Mobile;
using Android.Runtime;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.App;
using Android.Content.PM;
using Android.Util;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Android.OS;
using ZXing;
using Result = Android.App.Result;
using Android;
using ZXing.Mobile;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// Because these configuration changes are declared, Android does not recreate the activity
    /// when they occur.
    /// </summary>
    [Activity(Label = "QrScanActivity", Theme = "@style/Theme.AppTheme.TransparentStatus", ScreenOrientation = ScreenOrientation.UserPortrait, ConfigurationChanges =  ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout)]
    public class QrScanActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Static, so every instance shares these options; they are set before the activity starts.
        /// </summary>
        public static MobileBarcodeScanningOptions ScanningOptions { get; set; }
        public static string? TopText { get; set; }
        public static string? BottomText { get; set; }
        /// <summary>
        /// When non-blank, a scanned text is accepted only if this regex matches somewhere in it.
        /// </summary>
        public static string? ValidationPattern { get; set; }
        /// <summary>
        /// Chooses which of the two error string resources the invalid-code toast shows.
        /// </summary>
        public static bool ShowGardeLorErrorToast { get; set; }

        private ZXingScannerFragment? scannerFragment;

        /// <summary>
        /// One source per scanning start. Cancelling it stops the pending and repeating autofocus.
        /// </summary>
        private CancellationTokenSource? autoFocusTokenCancelSrc;

        /// <summary>
        /// Static hooks. Each Request method invokes its handler if one is set and does nothing
        /// otherwise. CancelScan invokes CanceledHandler.
        /// </summary>
        public static Action? CanceledHandler;
        public static Action? CancelRequestedHandler;
        public static Action? AutoFocusRequestedHandler;
        public static Action? PauseAnalysisHandler;
        public static Action? ResumeAnalysisHandler;
        
        public static void RequestCancel()
        {
            CancelRequestedHandler?.Invoke();
        }

        public static void RequestAutoFocus()
        {
            AutoFocusRequestedHandler?.Invoke();
        }

        public static void RequestPauseAnalysis()
        {
            PauseAnalysisHandler?.Invoke();
        }
        
        public static void RequestResumeAnalysis()
        {
            ResumeAnalysisHandler?.Invoke();
        }

        /// <summary>
        /// Becomes false when camera permission is denied, which also stops OnResume from starting
        /// a scan.
        /// </summary>
        private bool canScan = true;
        
        /// <summary>
        /// While true, OnResume does not scan; OnRequestPermissionsResult acts only while it is
        /// true and then clears it.
        /// </summary>
        private bool waitingForPermission;
        /// <summary>
        /// Set on pause so no toast appears while the activity is in the background. ShowErrorToast
        /// checks it again inside the UI-thread action because that action can run after a pause.
        /// </summary>
        private bool noNewToasts;

        protected override void OnResume()
        {
            base.OnResume();
            
            noNewToasts = false;

            // If scanning fails to start, the error is logged and the activity finishes.
            try
            {
                if (!waitingForPermission && canScan)
                    StartScanning();
            }
            catch (Exception ex)
            {
                Log.Error(MobileBarcodeScanner.TAG, ex.ToString());
                Finish();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            
            noNewToasts = true;
            
            Toast?.Cancel();

            // Stops the autofocus loop while paused; OnResume starts a new one through
            // StartScanning.
            autoFocusTokenCancelSrc?.Cancel();
        }

        /// <summary>
        /// The torch item is shown only when a torch is available, with an icon that matches its
        /// state. If the item or the scanner fragment is missing, the inflated menu is left as it
        /// is.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.scan_menu, menu);

            var torchItem = menu?.FindItem(Resource.Id.torch);

            if (torchItem == null || scannerFragment == null)
            {
                return base.OnCreateOptionsMenu(menu);
            }

            if (HasTorch)
            {
                torchItem.SetVisible(true);

                var iconId = scannerFragment.IsTorchOn
                    ? Resource.Drawable.asc_ic_light_on
                    : Resource.Drawable.asc_ic_light_off;
                
                var icon = ContextCompat.GetDrawable(this, iconId);
                torchItem.SetIcon(icon);
            }
            else
            {
                torchItem.SetVisible(false);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.torch)
            {
                ControlTorch();

                // Rebuilds the menu so the icon reflects the new torch state.
                InvalidateOptionsMenu();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Reports a torch only while the fragment is analyzing. Any exception is logged as a
        /// warning and reported as no torch.
        /// </summary>
        public bool HasTorch
        {
            get
            {
                try
                {
                    return scannerFragment != null && scannerFragment.IsAnalyzing && scannerFragment.HasTorch;
                }
                catch (Exception ex)
                {
                    Log.Warn("gardeLor", new Java.Lang.Throwable(ex.Message), "Error on Checking Torch");
                    return false;
                }
            }
        }

        void ControlTorch()
        {
            if (scannerFragment == null)
            {
                return;
            }

            if (HasTorch)
            {
                scannerFragment.Torch(!scannerFragment.IsTorchOn);
            }
        }
        
        /// <summary>
        /// canScan is reset to false and set to true only if Camera appears with Granted. For
        /// example, Camera with Denied leaves canScan false, so neither this method nor a later
        /// OnResume starts scanning.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (!waitingForPermission)
            {
                return;
            }
            
            waitingForPermission = false;

            canScan = false;

            for (var i = 0; i < permissions.Length; i++)
            {
                if (permissions[i] == Manifest.Permission.Camera)
                {
                    if (grantResults[i] == Permission.Granted)
                    {
                        canScan = true;
                    }
                }
            }

            if (canScan)
            {
                StartScanning();
            }
        }

        private void StartScanning()
        {
            try
            {
                // An invalid code shows a toast and returns without finishing, so the scanner
                // keeps running. A valid code sets the Ok result and finishes.
                scannerFragment?.StartScanning(result =>
                {
                    if (ValidationPattern != null && !string.IsNullOrWhiteSpace(ValidationPattern))
                    {
                        // Match finds the pattern anywhere in the text, so the pattern \d+ accepts
                        // "ab12". A new Regex is built for each scan.
                        var match = new Regex(ValidationPattern).Match(result.Text);

                        if (!match.Success)
                        {
                            ShowErrorToast();

                            return;
                        }
                    }

                    var resultIntent = new Intent();
                    resultIntent.PutExtra("qrResult", result.Text);
                    SetResult(Result.Ok, resultIntent);

                    Finish();
                }, ScanningOptions);
            }
            catch (Exception)
            {
                // If scanning cannot start, a dialog appears; its OK button sets Canceled and
                // finishes the activity.
                new AndroidX.AppCompat.App.AlertDialog.Builder(this)
                    .SetTitle(Resource.String.title_camera_error)
                    .SetMessage(Resource.String.text_camera_scan_error)
                    .SetPositiveButton(global::Android.Resource.String.Ok, (sender, e) =>
                    {
                        SetResult(Result.Canceled);

                        Finish();
                    })
                    .Show();
            }

            // Cancels the previous loop before creating a new source. The first autofocus runs
            // after 2000 ms unless the source has been cancelled.
            autoFocusTokenCancelSrc?.Cancel();
            autoFocusTokenCancelSrc = new CancellationTokenSource();
            Task.Delay(2000, autoFocusTokenCancelSrc.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                {
                    AutoFocus();
                }
            });
        }
        
        /// <summary>
        /// UI work goes through RunOnUiThread because this is called from the scan callback. A
        /// toast that is still showing gets its text replaced; otherwise a new toast is created.
        /// </summary>
        private void ShowErrorToast()
        {
            if (noNewToasts) return;

            RunOnUiThread(() =>
            {
                var gardeLorMessageKey = GardeLor.App.UI.Droid.Resource.String.text_invalid_codetype_gardeLor;

                var errorText = Resources?.GetText(GardeLor.App.UI.Droid.Resource.String.text_invalid_codetype);

                if (ShowGardeLorErrorToast)
                {
                    errorText = Resources?.GetText(gardeLorMessageKey);
                }

                var parentView = Toast?.View;
                
                if (parentView == null || !parentView.IsShown)
                {
                    Toast = CreateToast(errorText);
                }
                else
                {
                    parentView.FindViewById<TextView>(GardeLor.App.UI.Droid.Resource.Id.errorText)?.SetText(errorText, TextView.BufferType.Normal);
                }

                if (noNewToasts) return;

                Toast?.Show();
            });
        }
        
        /// <summary>
        /// Builds a short toast from the CustomToast layout, placed at bottom centre 56 dp up. For
        /// example, a display density of 3 gives an offset of 168 px. With no inflater it returns
        /// null, and Show is then skipped.
        /// </summary>
        private Toast? CreateToast(string? errorText)
        {
            if (LayoutInflater == null)
            {
                return null;
            }

           var v = LayoutInflater.Inflate(GardeLor.App.UI.Droid.Resource.Layout.CustomToast, null);

            v?.FindViewById<TextView>(GardeLor.App.UI.Droid.Resource.Id.errorText)
                ?.SetText(errorText, TextView.BufferType.Normal);

            var toast = new Toast(this);
            toast.SetGravity(GravityFlags.CenterHorizontal | GravityFlags.Bottom, 0,
                (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 56, Resources?.DisplayMetrics));
            toast.Duration = ToastLength.Short;
            toast.View = v;

            return toast;
        }
        
        private Toast? Toast { get; set; }

        /// <summary>
        /// Reschedules itself every 2000 ms on the same token and stops once that source is
        /// cancelled.
        /// </summary>
        public void AutoFocus()
        {
            scannerFragment?.AutoFocus();

            if (autoFocusTokenCancelSrc != null)
            {
                Task.Delay(2000, autoFocusTokenCancelSrc.Token).ContinueWith(t =>
                {
                    if (!t.IsCanceled && autoFocusTokenCancelSrc.IsCancellationRequested == false)
                    {
                        AutoFocus();
                    }
                });
            }
        }

        /// <summary>
        /// Sets Canceled, finishes, stops the autofocus loop and then notifies CanceledHandler.
        /// </summary>
        public void CancelScan()
        {
            SetResult(Result.Canceled, new Intent());
            Finish();

            autoFocusTokenCancelSrc?.Cancel();

            CanceledHandler?.Invoke();
        }
        
        public override bool OnKeyDown(Keycode keyCode, KeyEvent? e)
        {
            switch (keyCode)
            {
                // Back cancels the scan and still falls through to the base handler.
                case Keycode.Back:

                    CancelScan();

                    break;

                // The Focus key is consumed so the base handler never sees it.
                case Keycode.Focus:
                {
                    return true;
                }
            }

            return base.OnKeyDown(keyCode, e);
        }

        public void OnClick(View v)
        {
            OnBackPressed();
        }

        /// <summary>
        /// Reads the system status_bar_height dimension and returns 0 when the resource is not
        /// found.
        /// </summary>
        public int GetStatusBarHeight()
        {
            var result = 0;
            var resourceId = Resources?.GetIdentifier("status_bar_height", "dimen", "android") ?? 0;

            if (Resources != null && resourceId > 0)
            {
                result = Resources.GetDimensionPixelSize(resourceId);
            }

            return result;
        }

        /// <summary>
        /// Converts the theme's action bar size to pixels and returns 0 when the theme cannot
        /// resolve it.
        /// </summary>
        public int GetAppBarHeight()
        {
            var result = 0;
            var tv = new TypedValue();

            if (Theme != null && Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, tv, true))
            {
                result = TypedValue.ComplexToDimensionPixelSize(tv.Data, Resources?.DisplayMetrics);
            }

            return result;
        }
    }
}
