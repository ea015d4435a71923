/*
 * A fragment that shows a data set brick's detail inside the smapHost container. It wires the
 * toolbar back arrow to a back press, inflates a menu that depends on the view model's select
 * mode, and sends the accept, search and clear items to view model commands.
 */
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.UI.Droid.Helper;
using View = Android.Views.View;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// The fragment is placed in SmapHostViewModel's smapHost container and added to the back
    /// stack, so back returns to the previous fragment.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.smapHost,
        AddToBackStack = true)]
    public class DataSetBrickDetailFragment : BaseNoDrawerFragment<DataSetBrickDetailViewModel>, View.IOnClickListener
    {
        protected override int FragmentId => Resource.Layout.DataSetBrickDetailFragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Get supportActionBar and set visibility to true
            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);

            // Setup back arrow click
            Toolbar?.SetNavigationOnClickListener(this);

            // Without this flag the fragment's OnCreateOptionsMenu would not be called.
            HasOptionsMenu = true;

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // When no view model exists yet, no menu is inflated and only the base runs.
            if (ViewModel == null)
            {
                base.OnCreateOptionsMenu(menu, inflater);
                return;
            }

            // Select mode inflates menu_search_select_info; otherwise menu_search is inflated.
            if (ViewModel.IsSelectMode)
            {
                inflater.Inflate(Resource.Menu.menu_search_select_info, menu);
            }
            else
            {
                inflater.Inflate(Resource.Menu.menu_search, menu);
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Each known item returns true and counts as handled, even when ViewModel is null and no
        /// command runs. The search command's task is not awaited.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_accept:
                    ViewModel?.AcceptCommand.Execute();
                    return true;
                case Resource.Id.action_search:
                    ViewModel?.NavigateToSearchCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_clear:
                    ViewModel?.ResetCommand.Execute();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The toolbar navigation arrow acts as the system back button.
        /// </summary>
        public void OnClick(View v)
        {
            Activity.OnBackPressed();
        }
    }
}
