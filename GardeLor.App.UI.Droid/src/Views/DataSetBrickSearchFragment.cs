/*
 * A fragment that shows a data set search inside the smapHost container. It adds a divider
 * decoration to its result list. On the view model's first load, it copies any barcode result held
 * by the SmapActivity into the search string.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.UI.Droid.Helper;
using View = Android.Views.View;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
         typeof(SmapHostViewModel),
        Resource.Id.smapHost,
        AddToBackStack = true)]
    public class DataSetBrickSearchFragment : BaseNoDrawerFragment<DataSetBrickSearchViewModel>, View.IOnClickListener
    {
        protected override int FragmentId => Resource.Layout.DataSetBrickSearchFragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Get supportActionBar and set visibility to true
            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);

            // Setup back arrow click
            Toolbar?.SetNavigationOnClickListener(this);

            // The layout must contain a searchResults MvxRecyclerView; otherwise view creation
            // throws.
            if (view.FindViewById(Resource.Id.searchResults) is not MvxRecyclerView mvxRecyclerView)
            {
                throw new Exception("View searchResults not found");
            }

            mvxRecyclerView.AddItemDecoration(new Helper.DividerItemDecoration(mvxRecyclerView.Context,
                Resource.Drawable.divider));

            return view;
        }

        /// <summary>
        /// Subscribing here, once the view model exists, makes sure the first Loaded event is seen.
        /// </summary>
        public override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (ViewModel != null)
            {
                ViewModel.Loaded += ViewModelOnLoaded;
            }
        }

        /// <summary>
        /// Runs once: it unsubscribes after the first load. A null or empty barcode, or a host that
        /// is not a SmapActivity, leaves the search string unchanged.
        /// </summary>
        private void ViewModelOnLoaded()
        {
            if (ViewModel == null)
            {
                return;
            }

            var barCodeResult = (Activity as SmapActivity)?.BarCodeResult;

            if (!string.IsNullOrEmpty(barCodeResult))
            {
                ViewModel.SetSearchString(barCodeResult);
            }

            ViewModel.Loaded -= ViewModelOnLoaded;
        }

        public void OnClick(View v)
        {
            Activity.OnBackPressed();
        }
    }
}
