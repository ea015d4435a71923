/*
 * Portrait activity showing the details of an available smap, with an AppCompat toolbar whose up
 * arrow closes the view model's view.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Runtime.ViewModel.SmapDetails;

namespace GardeLor.App.UI.Droid.Views
{
    [Activity(Label = "@string/ApplicationName",
              Theme = "@style/Theme.AppTheme",
              ScreenOrientation = ScreenOrientation.Portrait)]
    [MvxActivityPresentation]
    public class AvailableSmapDetailActivity : MvxActivity<AvailableSmapDetailViewModel>, View.IOnClickListener
    {
        protected override void OnCreate(Bundle bundle)
        {
            // MvvmCross must be initialized before base.OnCreate, which creates and attaches the
            // view model.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.available_smap_detail_view);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            // Navigation clicks come back to this activity's OnClick.
            toolbar?.SetNavigationOnClickListener(this);
        }

        public void OnClick(View v)
        {
            ViewModel.CloseView();
        }
    }
}
