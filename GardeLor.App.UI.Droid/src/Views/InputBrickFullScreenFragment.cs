/*
 * Shows an input brick's value full screen in the SmapHostViewModel content frame, with an up
 * button that closes the view model and a remove item that runs ResetCommand. Remove is enabled
 * only while Value is non-empty. OnPrepareOptionsMenu sets its state and caches the item, and a
 * subscription to Value updates that cached item on the UI thread while SmapActivity is on top.
 */
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.InputBrick;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(typeof(SmapHostViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: PopBackStackImmediateFlag.None)]
    public class InputBrickFullScreenFragment : BaseNoDrawerFragment<InputBrickFullScreenViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// Cached by OnPrepareOptionsMenu for ValueWasUpdated; cleared in OnDestroy.
        /// </summary>
        private IMenuItem removeMenuItem;

        protected override int FragmentId
        {
            get { return Resource.Layout.FragmentInputBrickDetail; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);
            Toolbar?.SetNavigationOnClickListener(this);

            // Lets the fragment add its remove item to the host's menu.
            HasOptionsMenu = true;

            return view;
        }
        public override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel?.WeakSubscribe(() => ViewModel.Value, ValueWasUpdated);
        }

        private void ValueWasUpdated(object sender, PropertyChangedEventArgs e)
        {
            // Changes are ignored unless the host SmapActivity is the current top activity.
            if (Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity?.GetType() != typeof(SmapActivity)){
                return;
            }

            Activity?.RunOnUiThread(() =>
            {
                // A null or empty Value disables remove: clearing the text disables it, and typing
                // any character enables it again.
                bool enabled = !string.IsNullOrEmpty(ViewModel?.Value);
                // Skips when the menu has not been prepared or the item already has the wanted
                // state.
                if (removeMenuItem == null || removeMenuItem.IsEnabled == enabled)
                {
                    return;
                }
                removeMenuItem.SetEnabled(enabled);
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            removeMenuItem = null;
        }
        
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.menu_remove, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            IMenuItem menuItem = menu.FindItem(Resource.Id.remove);
            menuItem?.SetEnabled(!string.IsNullOrEmpty(ViewModel?.Value));
            removeMenuItem = menuItem;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.remove)
            {
                // Runs ResetCommand without awaiting it and consumes the click.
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
