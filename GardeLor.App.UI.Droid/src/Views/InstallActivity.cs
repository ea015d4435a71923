/*
 * Portrait installation activity that passes permission results to the PermissionService and turns
 * barcode scanner results into QR codes for the view model. Activity results are first offered to
 * the BarcodeScannerService. Only when it does not handle them is the qrResult extra passed to
 * HandleScannedQrCodeAsync. The toolbar's up arrow closes the view.
 */
using AndroidX.AppCompat.Widget;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;

using GardeLor.App.Core.Runtime.ViewModel.Installation;
using GardeLor.App.UI.Droid.Services;

namespace GardeLor.App.UI.Droid.Views
{
    [Activity(Label = "@string/ApplicationName",
              Theme = "@style/Theme.AppTheme",
              ScreenOrientation = ScreenOrientation.Portrait)]
    [MvxActivityPresentation]
    public class InstallActivity : MvxActivity<InstallationViewModel>, View.IOnClickListener
    {
        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.installation_view);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            toolbar?.SetNavigationOnClickListener(this);

            // Removing before adding keeps a single subscription if OnCreate runs again on the
            // same instance.
            ActivityResultCalled -= ActivityOnActivityResultCalled;
            ActivityResultCalled += ActivityOnActivityResultCalled;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // The result goes only to the PermissionService resolved from the IoC container; the
            // base method is not called.
            Mvx.IoCProvider.Resolve<PermissionService>().OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private async void ActivityOnActivityResultCalled(object sender, MvvmCross.Base.MvxValueEventArgs<MvvmCross.Platforms.Android.Views.Base.MvxActivityResultParameters> mvxValueEventArgs)
        {
            // if the scanning has been aborted early, do nothing
            if (mvxValueEventArgs.Value.RequestCode != BarcodeScannerService.ActivityResultRequestCode
                || mvxValueEventArgs.Value.ResultCode == Result.Canceled)
            {
                return;
            }

            // Only the Android BarcodeScannerService class can finish a scan; if another
            // implementation is registered, the result is ignored.
            if (Mvx.IoCProvider.Resolve<Core.Services.NativeDeviceServices.IBarcodeScannerService>() is not BarcodeScannerService barcodeScannerService)
            {
                return;
            }

            var extras = mvxValueEventArgs.Value.Data.Extras;
            bool scanHandled = barcodeScannerService.FinishScanFromActivityResult(extras);
            // Fallback used when the service did not take the result and the extras hold a
            // qrResult string.
            if (!scanHandled && extras?.GetString("qrResult") is string scannedQr)
            {
                await ViewModel.HandleScannedQrCodeAsync(scannedQr);
            }
        }

        public void OnClick(View v)
        {
            ViewModel.CloseView();
        }
    }
}
