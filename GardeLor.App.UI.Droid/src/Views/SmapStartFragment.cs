/*
 * Start page with a collapsing app bar. It listens to the AppBarLayout's offset changes and
 * switches between an expanded header view and the compact toolbar title, based on how far the bar
 * has collapsed. It also adds a divider decoration to the list. Both views are captured in
 * OnCreateView and used in OnOffsetChanged.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.AppBar;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.UI.Droid.Helper;
using System;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.smap_content_frame,
        true)]
    [Register("gardelor.app.ui.droid.views.SmapStartFragment")]
    public class SmapStartFragment : BaseDrawerFragment<SmapStartViewModel>, AppBarLayout.IOnOffsetChangedListener
    {
        /// <summary>
        /// Null until OnCreateView runs; OnOffsetChanged does nothing while either view is null.
        /// </summary>
        View? toolbarTitle;
        View? expandedView;

        protected override int FragmentId => Resource.Layout.frg_start_smap;

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // The fragment itself is the listener, so OnOffsetChanged is called as the bar
            // scrolls.
            view.FindViewById<AppBarLayout>(Resource.Id.smap_list_app_bar_layout)?.AddOnOffsetChangedListener(this);

            view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.list_of_smaps)?.AddItemDecoration(
                new DividerItemDecoration(this.Context, Resource.Drawable.default_list_divider));

            toolbarTitle = view.FindViewById(Resource.Id.toolbar_title);
            expandedView = view.FindViewById(Resource.Id.expanded_layout_view);

            return view;
        }

        public override void SetActiveMenuEntry(SmapMenuFragment smapMenuFragment)
        {
            smapMenuFragment.SetStartPageActive();
        }

        public void OnOffsetChanged(AppBarLayout? layout, int verticalOffset)
        {
            if (toolbarTitle == null || expandedView == null)
            {
                return;
            }

            int totalScrollRange = layout?.TotalScrollRange ?? 0;
            // The offset is 0 when fully expanded and turns negative while collapsing, so offset
            // -150 with range 200 gives 150*100/200 = 75 (integer division). A zero range counts
            // as fully collapsed, 100.
            int percentage = totalScrollRange != 0 ? (Math.Abs(verticalOffset) * 100 / totalScrollRange) : 100;

            // From 99 up (offset -199 of 200 gives 99) the title shows and the header is hidden;
            // Invisible still keeps the header's space in the layout.
            if (percentage >= 99)
            {
                toolbarTitle.Visibility = ViewStates.Visible;
                expandedView.Visibility = ViewStates.Invisible;
            }
            else
            {
                toolbarTitle.Visibility = ViewStates.Invisible;
                expandedView.Visibility = ViewStates.Visible;
            }
        }
    }
}
