// Compile-only stand-in for Microsoft.AppCenter (+ .Analytics, .Crashes), ZXing.Net.Mobile (ZXing.Mobile; the ZXing
// core types come from the served ZXing.Net package), FFImageLoading (FFImageLoading.Cross.MvxCachedImageView),
// PhotoView (ImageViews.Photo, Xamarin.Android binding of chrisbanes PhotoView) and the Android side of
// Acr.UserDialogs (UserDialogsImpl and its dialog fragment base): declarations that 010 calls; nothing runs.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Does nothing here; App Center's Start initializes the SDK and its services.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) { }
        public static void SetUserId(string userId) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        /// <summary>
        /// Discards the event, where App Center Analytics would send it.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) { }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public MobileBarcodeScanningOptions() { }
        public List<ZXing.BarcodeFormat> PossibleFormats { get; set; } = new List<ZXing.BarcodeFormat>();
        public bool? TryHarder { get; set; }
        public bool? AutoRotate { get; set; }
        public bool? PureBarcode { get; set; }
        public bool? TryInverted { get; set; }
        public bool? UseFrontCameraIfAvailable { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public int InitialDelayBeforeAnalyzingFrames { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public bool DisableAutofocus { get; set; }
        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();
    }

    public class MobileBarcodeScanner
    {
        public const string TAG = "ZXing.Net.Mobile";
    }

    public class ZXingScannerFragment : AndroidX.Fragment.App.Fragment
    {
        public ZXingScannerFragment() { }
        public MobileBarcodeScanningOptions ScanningOptions { get; set; }
        /// <summary>
        /// Fixed false here, unlike the real fragment, which reports the camera torch state.
        /// </summary>
        public bool IsTorchOn => false;
        public bool IsAnalyzing => false;
        public bool HasTorch => false;
        public void Torch(bool on) { }
        public void AutoFocus() { }
        public void AutoFocus(int x, int y) { }
        /// <summary>
        /// Never starts the camera or calls the handler, so no result arrives; the real fragment
        /// scans and reports decoded barcodes.
        /// </summary>
        public void StartScanning(Action<ZXing.Result> scanResultHandler, MobileBarcodeScanningOptions options = null) { }
        public void StopScanning() { }
        public void PauseAnalysis() { }
        public void ResumeAnalysis() { }
    }
}

namespace FFImageLoading.Cross
{
    public class MvxCachedImageView : ImageView
    {
        public MvxCachedImageView(Context context) : base(context) { }
        public MvxCachedImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MvxCachedImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected MvxCachedImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Setting this loads nothing here, while FFImageLoading loads the image into the view.
        /// </summary>
        public string ImagePath { get; set; }
        public byte[] ImageStream { get; set; }
        public int? DownsampleWidth { get; set; }
        public int? DownsampleHeight { get; set; }
    }
}

namespace ImageViews.Photo
{
    public class PhotoView : AndroidX.AppCompat.Widget.AppCompatImageView
    {
        public PhotoView(Context context) : base(context) { }
        public PhotoView(Context context, IAttributeSet attr) : base(context, attr) { }
        public PhotoView(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle) { }
        protected PhotoView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual float MaximumScale { get; set; }
        public virtual float MinimumScale { get; set; }
        /// <summary>
        /// Only stored here; in PhotoView, setting Scale zooms the image.
        /// </summary>
        public virtual float Scale { get; set; }
        public virtual bool Zoomable { get; set; }
    }
}

namespace Acr.UserDialogs.Fragments
{
    public abstract class AbstractAppCompatDialogFragment<T> : AppCompatDialogFragment where T : class
    {
        public T Config { get; set; }
    }
}

namespace Acr.UserDialogs
{
    /// <summary>The Android IUserDialogs of Acr.UserDialogs (dialogs shown as fragments of the top activity).</summary>
    public class UserDialogsImpl : IUserDialogs
    {
        public static string FragmentTag { get; set; } = "UserDialogs";
        protected internal Func<Activity> TopActivityFunc { get; set; }
        public UserDialogsImpl(Func<Activity> getTopActivity) { TopActivityFunc = getTopActivity; }
        /// <summary>
        /// Every member throws NotSupportedException here, where Acr.UserDialogs shows the dialog
        /// on the top activity.
        /// </summary>
        public virtual IDisposable Alert(string message, string title = null, string okText = null) => throw new NotSupportedException();
        public virtual IDisposable Alert(AlertConfig config) => throw new NotSupportedException();
        public virtual Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public virtual Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public virtual IDisposable Confirm(ConfirmConfig config) => throw new NotSupportedException();
        public virtual Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public virtual Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public virtual Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public virtual void ShowLoading(string title = null, MaskType? maskType = null) => throw new NotSupportedException();
        public virtual void HideLoading() => throw new NotSupportedException();
        public virtual IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) => throw new NotSupportedException();
        public virtual IDisposable Toast(string title, TimeSpan? dismissTimer = null) => throw new NotSupportedException();
        public virtual IDisposable Toast(ToastConfig cfg) => throw new NotSupportedException();
        protected virtual IDisposable ShowDialog<TFragment, TConfig>(AppCompatActivity activity, TConfig config)
            where TFragment : Acr.UserDialogs.Fragments.AbstractAppCompatDialogFragment<TConfig>
            where TConfig : class, new() => throw new NotSupportedException();
    }
}
