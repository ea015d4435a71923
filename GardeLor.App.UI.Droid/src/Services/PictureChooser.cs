/*
 * Lets shared code pick an image from the gallery or capture one with the camera, and hands it
 * back as a JPEG stream, or null when the request is cancelled or refused. Each public call stores
 * its size, quality and TaskCompletionSource callbacks in currentRequestParameters, then starts an
 * activity for result with request code 30001 for the gallery or 30002 for the camera.
 * ProcessMvxIntentResult later resolves the URI and passes it to ProcessPictureUri, which decodes,
 * downsamples, EXIF-rotates and compresses the image before invoking the picture or cancel
 * callback. Only one request can be in flight at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using AndroidX.Core.App;
using AndroidX.Core.Content;

using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;

using Java.Util;

using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views.Base;

using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.UI.Droid.Helper;

using File = Java.IO.File;
using Path = System.IO.Path;
using Stream = System.IO.Stream;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IPictureChooser), ServiceBehaviour.Singleton, ServiceScope.Every)]
    [Preserve(AllMembers = true)]
    public class PictureChooser : MvxAndroidTask, IPictureChooser
    {
        public const int PictureChooserRequestId = 1;
        private const string intentExtraOutFormatString = "outputFormat";
        private const string intentExtraReturnDataString = "return-data";
        private const string intentExtraMaxPixelDimensionString = "maxPixelDimension";
        private const string intentExtraPercentQualityString = "percentQuality";
        /// <summary>
        /// The upper bound for the compressed JPEG is 4 MiB (4,194,304 bytes); GetBitmapAsJpeg
        /// lowers the quality until the output fits.
        /// </summary>
        private const long MaxPictureContentLengthInByte = 4 * 1024 * 1024;
        /// <summary>
        /// The camera output location. A camera result is read from this URI, because the camera
        /// writes to the ExtraOutput target instead of returning the image in the result data.
        /// </summary>
        private Android.Net.Uri cachedUriLocation;
        private RequestParameters currentRequestParameters;
        /// <summary>
        /// The last result handled; ProcessRestoredUrlResult uses it to skip a result with the same
        /// request and result code.
        /// </summary>
        private MvxIntentResultEventArgs lastProcessedEvent;
        private IMvxLog mvxLog;
        public IMvxLog MvxLog => this.mvxLog ?? (this.mvxLog = Mvx.IoCProvider.Resolve<IMvxLog>());

        /// <summary>
        /// Stores the camera output URI as a string under the key cachedUriLocation so that
        /// LoadSaveStateBundle can restore it and a camera result can still be resolved after the
        /// state is recreated.
        /// </summary>
        public Bundle GetSaveStateBundle()
        {
            Bundle bundle = new Bundle();
            var cachedSaveStateUri = this.cachedUriLocation;
            if (cachedSaveStateUri != null)
            {
                bundle.PutString("cachedUriLocation", cachedSaveStateUri.ToString());
            }

            return bundle;
        }

        public void LoadSaveStateBundle(Bundle bundle)
        {
            string cachedUriLocationString = bundle.GetString("cachedUriLocation");
            if (cachedUriLocationString != null)
            {
                cachedUriLocation = Android.Net.Uri.Parse(cachedUriLocationString);
            }
        }

        /// <summary>
        /// Starts a gallery pick for any image type with code 30001. The task yields the processed
        /// stream, or null when the pick is cancelled, when loading fails, or when another request
        /// is already pending.
        /// </summary>
        public async Task<Stream> ChoosePictureFromLibraryAsync(int maxPixelDimension, int percentQuality)
        {
            TaskCompletionSource<Stream> task = new TaskCompletionSource<Stream>();
            Intent imageIntent = new Intent();
            imageIntent.SetType("image/*");
            imageIntent.SetAction(Intent.ActionGetContent);
            ChoosePictureCommon((MvxIntentRequestCode)30001, imageIntent, maxPixelDimension, percentQuality, task.SetResult, () => task.SetResult(null));
            return await task.Task;
        }

        public async Task<Stream> TakePictureAsync(int maxPixelDimension, int percentQuality)
        {
            TaskCompletionSource<Stream> task = new TaskCompletionSource<Stream>();
            // Camera permission is checked first; if it is not granted, the call returns null
            // without starting the camera.
            if (!await RequestPermissionsAsync())
            {
                task.SetResult(null);
                return await task.Task;
            }
            Intent imageIntent = new Intent(MediaStore.ActionImageCapture);
            // A fresh FileProvider URI is created for each capture and handed to the camera as the
            // output target, with read and write grants so the camera app can write to it.
            this.cachedUriLocation = GetNewImageUri();
            imageIntent.PutExtra(MediaStore.ExtraOutput, this.cachedUriLocation);
            imageIntent.PutExtra(intentExtraOutFormatString, Bitmap.CompressFormat.Jpeg.ToString());
            imageIntent.PutExtra(intentExtraReturnDataString, true);
            imageIntent.PutExtra(intentExtraMaxPixelDimensionString, maxPixelDimension);
            imageIntent.PutExtra(intentExtraPercentQualityString, percentQuality);
            imageIntent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);

            ChoosePictureCommon((MvxIntentRequestCode)30002, imageIntent, maxPixelDimension, percentQuality,
                task.SetResult, () => task.SetResult(null));
            return await task.Task;
        }

        /// <summary>
        /// A new request made while another is pending is rejected by invoking its cancel callback
        /// at once. Otherwise the parameters and callbacks that ProcessMvxIntentResult will use are
        /// recorded, and then the activity is launched.
        /// </summary>
        private void ChoosePictureCommon(MvxIntentRequestCode pickId, Intent intent, int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled)
        {
            if (currentRequestParameters != null)
            {
                assumeCancelled();
                return;
            }

            currentRequestParameters = new RequestParameters(maxPixelDimension, percentQuality, pictureAvailable, assumeCancelled);

            StartActivityForResult((int)pickId, intent);
        }

        /// <summary>
        /// Handles a result delivered outside the normal task flow. It rebuilds the request
        /// parameters with the given picture callback and a no-op cancel action, then runs the
        /// usual processing. A result whose request and result codes match the last processed one
        /// is skipped, so the same result is not handled twice.
        /// </summary>
        public void ProcessRestoredUrlResult(int requestCode, Android.App.Result resultCode, Intent data, Action<Stream> pictureAction)
        {
            if (lastProcessedEvent != null && lastProcessedEvent.RequestCode == requestCode && lastProcessedEvent.ResultCode == resultCode)
                return;

            // Size and quality come from the intent extras when present; otherwise they default to
            // 1280 pixels and 70 percent.
            int maxPixelDimension = data?.GetIntExtra(intentExtraMaxPixelDimensionString, 1280) ?? 1280;
            int percentQuality = data?.GetIntExtra(intentExtraPercentQualityString, 70) ?? 70;
            currentRequestParameters = new RequestParameters(maxPixelDimension, percentQuality, pictureAction, () => { });

            ProcessMvxIntentResult(new MvxIntentResultEventArgs(requestCode,resultCode, data));
        }

        protected override void ProcessMvxIntentResult(MvxIntentResultEventArgs result)
        {
            // The result is recorded first so that ProcessRestoredUrlResult can detect a repeat of
            // it.
            lastProcessedEvent = result;

            MvxLog.Trace("ProcessMvxIntentResult started...");
            Android.Net.Uri uri;
            // The image URI is chosen by request code: the gallery returns it in the result data,
            // while the camera result uses the cached output URI. A known code with no URI cancels
            // and clears the pending request; an unknown code is only logged.
            switch ((MvxIntentRequestCode)result.RequestCode)
            {
                case (MvxIntentRequestCode)30001:
                    uri = result.Data?.Data;
                    break;
                case (MvxIntentRequestCode)30002:
                    uri = cachedUriLocation;
                    break;
                default:
                    MvxLog.Trace(
                        "Unexpected request received from MvxIntentResult - request was {0}",
                        result.RequestCode);
                    return;
            }

            if (uri != null)
            {
                ProcessPictureUri(result, uri);
                return;
            }

            currentRequestParameters?.AssumeCancelled();
            currentRequestParameters = null;
        }

        /// <summary>
        /// Reopens the source URI to read its EXIF orientation, because a decoded bitmap carries no
        /// EXIF data. Returns the same bitmap when no rotation is needed, or a rotated copy
        /// otherwise. A null bitmap or an unopenable stream yields null.
        /// </summary>
        private Bitmap ExifRotateBitmap(ContentResolver contentResolver, Android.Net.Uri uri, Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (Stream s = contentResolver.OpenInputStream(uri))
            {
                if (s == null)
                {
                    return null;
                }
                ExifInterface exif = new ExifInterface(s);

                int rotation = ExifToDegrees(exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal));
                if (rotation == 0)
                {
                    return bitmap;
                }
                Matrix matrix = new Matrix();
                try
                {
                    matrix.PreRotate(rotation);
                    return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                }
                finally
                {
                    matrix?.Dispose();
                }
            }
        }

        /// <summary>
        /// Mirrored and unknown orientations map to 0, so those images are left unrotated.
        /// </summary>
        private static int ExifToDegrees(int exifOrientation)
        {
            switch (exifOrientation)
            {
                case (int)Orientation.Rotate90: 
                    return 90;
                case (int)Orientation.Rotate180: 
                    return 180;
                case (int)Orientation.Rotate270:
                    return 270;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Creates the images folder in the app cache if needed and returns a content URI for a new
        /// GUID-named file there. The URI comes from the FileProvider whose authority is the
        /// package name plus ".share"; the file itself is not created here.
        /// </summary>
        private Android.Net.Uri GetNewImageUri()
        {
            File imagesDir = new File(Android.App.Application.Context.CacheDir, "images");
            if (!imagesDir.Exists())
                imagesDir.Mkdirs();

            string sFile = System.IO.Path.Combine(imagesDir.Path, $"{Guid.NewGuid()}.image");
            var fileProviderUri = FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName + ".share", new File(sFile));

            return fileProviderUri;
        }

        /// <summary>
        /// Decodes and scales the image, then compresses it to JPEG at the request's quality, or 90
        /// when no request is pending. The stream is rewound so the consumer reads from the start.
        /// Returns null when decoding fails.
        /// </summary>
        private MemoryStream LoadInMemoryBitmap(Android.Net.Uri uri)
        {
            using (Bitmap bitmap = LoadScaledBitmap(uri))
            {
                if (bitmap == null)
                {
                    return null;
                }

                int quality = currentRequestParameters?.PercentQuality ?? 90;
                var stream = GetBitmapAsJpeg(bitmap, quality);

                GC.Collect();
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }
        }

        /// <summary>
        /// Tries the given quality first and lowers it by 10 each round, clamped at 0, until the
        /// JPEG fits the size limit or quality 0 is reached. Example: quality 70 that keeps
        /// producing 5 MB tries 70, 60, ..., 10, 0 and returns the quality-0 output whatever its
        /// size.
        /// </summary>
        private static MemoryStream GetBitmapAsJpeg(Bitmap bitmap, int quality)
        {
            MemoryStream stream = new MemoryStream();
            for (var currentQuality = quality; currentQuality >= 0; currentQuality = Math.Max(currentQuality - 10, 0))
            {
                stream = new MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, currentQuality, stream);
                if (stream.Length <= MaxPictureContentLengthInByte || currentQuality == 0)
                {
                    return stream;
                }
            }

            return stream;
        }

        /// <summary>
        /// Decodes in two passes. The first reads only the bounds so that BitmapFactoryHelper can
        /// compute a sample size; the second decodes the downsampled image. The result is then
        /// scaled to exact dimensions and EXIF-rotated. Without a pending request the target is 100
        /// pixels.
        /// </summary>
        private Bitmap LoadScaledBitmap(Android.Net.Uri uri)
        {
            ContentResolver contentResolver = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.ContentResolver;
            if (contentResolver == null)
            {
                return null;
            }

            int maxPixelDimension = currentRequestParameters?.MaxPixelDimension ?? 100;
            Bitmap scaledBitmap;

            BitmapFactory.Options options = new BitmapFactory.Options{InJustDecodeBounds = true};
            using (var inputStream = contentResolver.OpenInputStream(uri))
            {
                // first pass to calculate inSampleSize
                BitmapFactory.DecodeStream(inputStream, null, options);
                options.InSampleSize = BitmapFactoryHelper.CalculateInSampleSize(options, maxPixelDimension, maxPixelDimension);
                options.InJustDecodeBounds = false;
            }

            using (var inputStream = contentResolver.OpenInputStream(uri))
            {
                // second pass to generate a downsampled bitmap using inSampleSize
                Bitmap bitmap = BitmapFactory.DecodeStream(inputStream, null, options);
                if (bitmap == null)
                {
                    return null;
                }
                
                // now we adjust it to exact sizes
                PictureDimensionHelper.TargetWidthAndHeight(Math.Min(maxPixelDimension, Math.Max(bitmap.Width, bitmap.Height)), bitmap.Width, bitmap.Height, out var targetWidth, out var targetHeight);
                // The limit used for the target size is the smaller of maxPixelDimension and the
                // decoded longer side. Example: a 1500 x 1000 decode with a limit of 1280 passes
                // 1280, while an 800 x 600 decode passes 800.
                scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, targetWidth, targetHeight, true);
            }
            
            try
            {
                // If reading EXIF fails, the scaled but unrotated bitmap is returned and the error
                // is only traced.
                return ExifRotateBitmap(contentResolver, uri, scaledBitmap);
            }
            catch (Exception ex)
            {
                MvxLog.Trace("Problem seem in Exit Rotate {0}", ex.ToLongString());
                return scaledBitmap;
            }
        }

        /// <summary>
        /// After the null check, any exit without delivering a stream (a non-OK result, an empty
        /// path or a failed load) runs the cancel callback in finally. The pending request is
        /// cleared on every exit from the try, so a new pick can start.
        /// </summary>
        private void ProcessPictureUri(MvxIntentResultEventArgs result, Android.Net.Uri uri)
        {
            if (currentRequestParameters == null)
            {
                MvxLog.Error("Internal error - response received but currentRequestParameters is null");
                return;
            }
            // Set just before delivery, so an exception thrown by the picture callback does not
            // also trigger the cancel callback.
            bool success = false;
            try
            {
                if (result.ResultCode != Android.App.Result.Ok)
                {
                    MvxLog.Trace(
                        "Non-OK result received from MvxIntentResult - {0} - request was {1}",
                        result.ResultCode,
                        result.RequestCode);
                    return;
                }

                if (string.IsNullOrEmpty(uri.Path))
                {
                    MvxLog.Trace("Empty uri or file path received for MvxIntentResult");
                    return;
                }

                MvxLog.Trace("Loading InMemoryBitmap started...");
                MemoryStream bitmapStream = LoadInMemoryBitmap(uri);
                if (bitmapStream == null)
                {
                    // On load failure an alert is posted 500 ms later on the current thread's
                    // looper, while the request is cancelled in finally.
                    Handler handler = new Handler();
                    handler.PostDelayed(() =>
                    {
                        UserDialogs.Instance.Alert(Messages.ImageLoadFailed);
                    },500);
                    MvxLog.Trace("Loading InMemoryBitmap failed...");
                    return;
                }
                MvxLog.Trace("Loading InMemoryBitmap complete...");

                success = true;
                MvxLog.Trace("Sending pictureAvailable...");

                currentRequestParameters.PictureAvailable(bitmapStream);
                MvxLog.Trace("pictureAvailable completed...");
            }
            finally
            {
                if (!success)
                {
                    currentRequestParameters.AssumeCancelled();
                }

                currentRequestParameters = null;
            }
        }

        /// <summary>
        /// Returns true when every returned camera permission status is Granted. Otherwise it shows
        /// a toast and returns false, or returns false without a toast when no activity resources
        /// are available.
        /// </summary>
        private async Task<bool> RequestPermissionsAsync()
        {
            var requestResult = await Mvx.IoCProvider.Resolve<PermissionService>().RequestPermissionAsync(Android.Manifest.Permission.Camera);
            bool result = requestResult.All(p => p.Value == PermissionService.PermissionStatus.Granted);

            if (result)
            {
                return true;
            }
            else
            {
                Android.App.Activity top = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                global::Android.Content.Res.Resources res = top?.Resources;
                if (res == null)
                {
                    return false;
                }
                // When the system will not show a rationale, the enable_camera_please text is
                // used; otherwise request_camera_permission is used. A missing string becomes
                // empty.
                string pleaseEnableCamera = !ActivityCompat.ShouldShowRequestPermissionRationale(top, Android.Manifest.Permission.Camera)
                    ? res.GetString(Resource.String.enable_camera_please) ?? ""
                    : res.GetString(Resource.String.request_camera_permission) ?? "";

                ToastConfig toastConfig = new ToastConfig(pleaseEnableCamera)
                {
                    BackgroundColor = System.Drawing.Color.FromArgb(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.BackgroundToastColor)),
                    MessageTextColor = System.Drawing.Color.White
                };
                UserDialogs.Instance.Toast(toastConfig);
                return false;
            }
        }

        /// <summary>
        /// Holds one pending request's size limit, quality and the two callbacks that complete the
        /// caller's task.
        /// </summary>
        private class RequestParameters
        {
            public RequestParameters(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled)
            {
                this.PercentQuality = percentQuality;
                this.MaxPixelDimension = maxPixelDimension;
                this.AssumeCancelled = assumeCancelled;
                this.PictureAvailable = pictureAvailable;
            }

            public Action AssumeCancelled { get; }

            public int MaxPixelDimension { get; }

            public int PercentQuality { get; }

            public Action<Stream> PictureAvailable { get; }
        }
    }
}
