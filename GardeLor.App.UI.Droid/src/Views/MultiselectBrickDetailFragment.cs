/*
 * Shows a multi-select brick's options as a full-screen bound list in the SmapHostViewModel
 * content frame, with a divider between rows. The toolbar up button calls CloseView, while the
 * close menu item runs the view model's ResetCommand instead.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.UI.Droid.Helper;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(typeof(SmapHostViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: PopBackStackImmediateFlag.None)]
    [MvxViewFor(typeof(MultiSelectBrickFullScreenViewModel))]
    public class MultiselectBrickDetailFragment : BaseNoDrawerFragment<MultiSelectBrickFullScreenViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// The layout must contain selectList, or OnCreateView throws.
        /// </summary>
        protected override int FragmentId => Resource.Layout.FragmentMultiselectBrickDetail;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
 
            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);
            Toolbar?.SetNavigationOnClickListener(this);

            // A missing list fails at once with an exception instead of a later null reference.
            var selectListing = view.FindViewById<MvxRecyclerView>(Resource.Id.selectList)
                ?? throw new Exception("View selectList not found");
            // Draws the divider drawable between list rows.
            selectListing.AddItemDecoration(new DividerItemDecoration(selectListing.Context, Resource.Drawable.divider));

            // Needed for the fragment to add its close item to the host's menu.
            HasOptionsMenu = true;

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_close_select, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.close)
            {
                // The close item runs ResetCommand, not CloseView; it is not awaited, and the
                // click is consumed.
                ViewModel?.ResetCommand.ExecuteAsync();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void OnClick(View v)
        {
            // Toolbar up clicks close the view model.
            ViewModel?.CloseView();
        }
    }
}
