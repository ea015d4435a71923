/*
 * Shows the list for the main page view model in the content frame, without adding it to the back
 * stack. It inflates frg_smap_list with bindings. When a view model is present it makes the
 * layout's toolbar the activity's action bar, hides the connection-state view, enables nested
 * scrolling on the list and tints the refresh spinner. Its options menu hides the account item,
 * and the settings item runs the account-management navigation command.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.SwipeRefreshLayout.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using GardeLor.App.UI.Droid.Controls;
using GardeLor.App.UI.Droid.HelperViewModels;
using static AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(MainPageViewModel),
        Resource.Id.smap_content_frame,
        false)]
    [Register("gardelor.app.ui.droid.views.SmapListFragment")]
    public class SmapListFragment : MvxFragment<GardeLor.App.Core.Runtime.ViewModel.ListOfSmapsViewModel>
    {
        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Android.OS.Bundle? savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Passing a null parent makes the binding inflater return a view that is not attached
            // to the container.
            var view = this.BindingInflate(Resource.Layout.frg_smap_list, null);

            // Without a view model the bound view is returned with no toolbar, menu or list setup.
            if (ViewModel == null) return view;

            var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            ((AndroidX.AppCompat.App.AppCompatActivity)(this.Activity??throw new System.Exception("Activity was null when performing implicit cast"))).SetSupportActionBar(toolbar);
            this.HasOptionsMenu = true;

            //Ensure the connection state view is not showing as it is required elsewhere
            var viewConnectionState = view.FindViewById(Resource.Id.smap_list_connection_state);
            if (viewConnectionState != null) viewConnectionState.Visibility = ViewStates.Gone;

            var recyclerViewSortByList = view.FindViewById<SmapListRecyclerView>(Resource.Id.smapListView);
            // Lets the list take part in nested scrolling with scrolling parents in the layout.
            ViewCompat.SetNestedScrollingEnabled(recyclerViewSortByList, true);

            var smapListRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.smapListRefreshLayout);
            // The array holds color resource ids, not color values, as SetColorSchemeResources
            // expects.
            smapListRefreshLayout?.SetColorSchemeResources(new int[] { Resource.Color.AppThemePrimaryColor });

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates with the activity's inflater, not the one passed in.
            this.Activity?.MenuInflater.Inflate(Resource.Menu.SmapMenuList, menu);

            // The item is hidden, not removed, so it stays in the menu.
            if (menu.FindItem(Resource.Id.menu_item_account)!=null) menu.FindItem(Resource.Id.menu_item_account).SetVisible(false);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_item_settings:
                    // The settings item leads to account management; the command is started and
                    // not awaited.
                    this.ViewModel?.NavigateToAccountManagementCommand.ExecuteAsync();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }
}
