/*
 * Opens the camera scan screen and turns its result into an awaitable string. ScanTextAsync first
 * checks the camera permission; if it is refused, a toast is shown and null is returned. Otherwise
 * it builds the scan options and calls Scan. On a worker thread, Scan passes settings to
 * QrScanActivity through static properties, starts that activity for a result and blocks on a
 * ManualResetEvent. The event is released either by FinishScanFromActivityResult, which stores the
 * returned text in scanResult, or by the activity's cancel handler, which leaves scanResult null.
 * Both fields are shared, so overlapping scans would overwrite each other's event and result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MvvmCross;
using MvvmCross.Platforms.Android;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;
using Result = ZXing.Result;
using GardeLor.App.UI.Droid.Views;
using ZXing;
using ZXing.Mobile;

namespace GardeLor.App.UI.Droid.Services
{
    /// <summary>
    /// Registered as a singleton, so the two fields below are shared by every caller of the
    /// service.
    /// </summary>
    [Service(typeof(IBarcodeScannerService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public sealed class BarcodeScannerService : IBarcodeScannerService, IDisposable 
    {
        // result for zxing scanner view
        public const int ActivityResultRequestCode = 9507;
        /// <summary>
        /// Bundle key that FinishScanFromActivityResult requires; a bundle without it is rejected.
        /// </summary>
        public const string ActivityResultTextId = "qrResult";

        /// <summary>
        /// Written by the result path before the event is set, and read by the waiting worker after
        /// WaitOne returns.
        /// </summary>
        private Result scanResult;
        /// <summary>
        /// Replaced by a new event on each Scan call; signalled by either the result path or the
        /// cancel handler.
        /// </summary>
        private ManualResetEvent waitScanResetEvent;

        /// <summary>
        /// Yields null when the permission is refused or the scan is cancelled, and otherwise the
        /// scanned text.
        /// </summary>
        public async Task<string> ScanTextAsync(string header, string validationPattern, bool limitToQRFormats = false, bool showGardeLorErrorToast = false)
        {
            // Check permissions
            if (!await RequestPermissionsAsync())
            {
                return null;
            }

            // Proceed to scan
            var scanOptions = new MobileBarcodeScanningOptions
            {
                // Standardmaesseig ist autorotate zu aktiv, wenn der user das Handy dann zu dreht dreht
                // sich die scan area mit.

                AutoRotate = false,

                TryHarder = false,

                // Es koennen bestimmte formate von barcodes eingestellt werden.
                PossibleFormats = ChoosePossibleFormats(limitToQRFormats),

                //Gibt die Zeit zwischen zwei successful scans an
                DelayBetweenContinuousScans = 500
            };

            // The header goes to the top text and the bottom text stays null.
            var scannedResult = await this.Scan(scanOptions, header, null, validationPattern, showGardeLorErrorToast);
            // The null-conditional keeps a cancelled scan (null result) from throwing and returns
            // null instead.
            return scannedResult?.Text;
        }

        public bool FinishScanFromActivityResult(Bundle bundle)
        {
            // Returning false here does not signal the event, so a waiting scan keeps blocking
            // until a valid result or a cancel arrives.
            if (bundle == null || !bundle.ContainsKey(ActivityResultTextId))
            {
                return false;
            }
            // Only null before the first scan has started; an event left over from an earlier scan
            // passes this check.
            if (waitScanResetEvent == null)
            {
                return false;
            }
            var value = bundle.GetString(ActivityResultTextId);
            // Only the text is carried back: raw bytes are null and the remaining values are
            // defaults, so callers can rely on Text alone.
            scanResult = new Result(value, null, default, default(BarcodeFormat));

            // scanResult is assigned before Set so the released worker thread returns the new
            // value.
            waitScanResetEvent.Set();
            return true;
        }

        /// <summary>
        /// Decides which BarcodeFormates must be provided
        /// </summary>
        /// <returns> 
        /// The list of Formats which are possible to be scanned.
        /// If only qr barcode is allowed, which is the case during pairing, only that is allowed.
        /// Else all most common types are listed below
        /// </returns>
        private static List<BarcodeFormat> ChoosePossibleFormats(bool limitToQrFormats)
        {
            // For example, true gives a one-entry list holding QR_CODE, which restricts the
            // scanner to QR codes.
            if (limitToQrFormats == true)
            {
                var qrFormat = new List<BarcodeFormat>
                {
                    BarcodeFormat.QR_CODE
                };
                return qrFormat;
            }

            var possibleFormats = new List<BarcodeFormat>
                {
                    BarcodeFormat.All_1D,
                    BarcodeFormat.AZTEC,
                    BarcodeFormat.DATA_MATRIX,
                    BarcodeFormat.MAXICODE,
                    BarcodeFormat.QR_CODE,
                    BarcodeFormat.UPC_EAN_EXTENSION,
                    BarcodeFormat.PLESSEY,
                    BarcodeFormat.PDF_417
                };
            return possibleFormats;
        }

        private Task<Result> Scan(MobileBarcodeScanningOptions options, string topText = null, string bottomText = null, string validationPattern = null, bool showGardeLorErrorToast = false)
        {
            // Cleared on the calling thread before the task starts, so a result from an earlier
            // scan cannot be returned by this one.
            scanResult = null;
            // The blocking wait runs on a separate task, so the awaiting caller and the UI thread
            // stay free while the activity is shown.
            return Task.Factory.StartNew(() =>
            {
                // Created before the activity is launched, so both the cancel handler and
                // FinishScanFromActivityResult have an event to signal.
                waitScanResetEvent = new ManualResetEvent(false);

                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                var intent = new Intent(activity, typeof(QrScanActivity));

                // The settings go through static properties rather than intent extras, so they
                // must all be set before StartActivityForResult.
                QrScanActivity.ValidationPattern = validationPattern;
                QrScanActivity.ShowGardeLorErrorToast = showGardeLorErrorToast;
                QrScanActivity.ScanningOptions = options;
                QrScanActivity.TopText = topText;
                QrScanActivity.BottomText = bottomText;
                // A cancel only releases the wait; scanResult stays null, and ScanTextAsync then
                // returns null.
                QrScanActivity.CanceledHandler = () =>
                {
                    waitScanResetEvent.Set();
                };

                activity.StartActivityForResult(intent, ActivityResultRequestCode);

                // Blocks this worker with no timeout until one of the two paths sets the event.
                waitScanResetEvent.WaitOne();

                return scanResult;
            });
        }

        private async Task<bool> RequestPermissionsAsync()
        {
            var permissionService = Mvx.IoCProvider.Resolve<PermissionService>();
            var results = await permissionService.RequestPermissionAsync(Android.Manifest.Permission.Camera);
            if (results.All(p => p.Value == PermissionService.PermissionStatus.Granted))
            {
                return true;
            }
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // Android returns false here after the user has chosen not to be asked again, so that
            // case switches to the message pointing to the settings.
            var showRationale = ActivityCompat.ShouldShowRequestPermissionRationale(activity, Android.Manifest.Permission.Camera);

            // Falls back to an empty message when Resources is null.
            var resourceId = activity.Resources?.GetString(Resource.String.permission_camera_scan_rational) ?? "";
            if (!showRationale)
            {
                resourceId = activity.Resources?.GetString(Resource.String.permission_camera_scan_rational_go_to_settings) ?? "";
            }
            var messageText = new ToastConfig(resourceId)
            {
                BackgroundColor = System.Drawing.Color.FromArgb(ContextCompat.GetColor(
                        Application.Context, Resource.Color.msoStatus600)),
                MessageTextColor = System.Drawing.Color.White
            };
            UserDialogs.Instance.Toast(messageText);

            // False makes ScanTextAsync return null without opening the scanner.
            return false;
        }
        #region IDisposable Support
        public void Dispose()
        {
            // Disposes only the event from the most recent scan.
            waitScanResetEvent?.Dispose();
        }

        #endregion
    }
}
