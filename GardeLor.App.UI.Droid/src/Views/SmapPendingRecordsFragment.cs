/*
 * Pending-records page with a single send-data menu item whose enabled state follows the view
 * model's IsRecordsEmpty. When that property changes, the menu is invalidated,
 * OnPrepareOptionsMenu runs again, and the item is enabled only if records exist. Tapping the item
 * starts the view model's send command.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.SwipeRefreshLayout.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.smap_content_frame,
        true)]
    [Register("gardelor.app.ui.droid.views.SmapPendingRecordsFragment")]
    public class SmapPendingRecordsFragment : BaseDrawerFragment<SmapPendingRecordsViewModel>
    {
        protected override int FragmentId => Resource.Layout.frg_pending_records_smap;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Opts the fragment into the options menu, so the overrides below are called.
            this.HasOptionsMenu = true;
            return view;
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (ViewModel == null) return;

            // An anonymous handler that is never removed; each call of OnViewModelSet adds another
            // one.
            ViewModel.PropertyChanged += (_, args) =>
            {
                if (args?.PropertyName == nameof(SmapPendingRecordsViewModel.IsRecordsEmpty))
                {
                    Activity?.InvalidateOptionsMenu();
                }
            };
        }

        public override void SetActiveMenuEntry(SmapMenuFragment smapMenuFragment) => smapMenuFragment.SetPendingPageActive();

        /// <summary>
        /// The base method is not called; only this menu resource is inflated.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) => inflater.Inflate(Resource.Menu.SmapMenu_Pending, menu);

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            if (ViewModel == null) return;
            // With IsRecordsEmpty true the item is disabled; once records arrive, the next prepare
            // enables it.
            menu.FindItem(Resource.Id.menu_item_send_data)?.SetEnabled(!ViewModel.IsRecordsEmpty);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_item_send_data)
            {
                // Started and not awaited; the tap is reported as handled at once.
                ViewModel?.SendDataCommand.ExecuteAsync();
                return true;
            }
            else return base.OnOptionsItemSelected(item);
        }
    }
}
