/*
 * Sent-records page whose clear-all menu item runs the view model's command to clear successful
 * records. Every change of IsRecordsEmpty invalidates the menu. OnCreateOptionsMenu inflates the
 * submitted menu only while records exist, so an empty page shows none of its items.
 */
using Android.Runtime;
using Android.Views;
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
    [Register("gardelor.app.ui.droid.views.SmapSuccessfulRecordsFragment")]
    public class SmapSuccessfulRecordsFragment : BaseDrawerFragment<SmapSuccessfulRecordsViewModel>
    {
        protected override int FragmentId => Resource.Layout.frg_successful_records_smap;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Opts the fragment into the options menu so the overrides below are called.
            base.HasOptionsMenu = true;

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
                if (args?.PropertyName == nameof(SmapSuccessfulRecordsViewModel.IsRecordsEmpty))
                {
                    Activity?.InvalidateOptionsMenu();
                }
            };
        }

        public override void SetActiveMenuEntry(SmapMenuFragment smapMenuFragment) => smapMenuFragment.SetSentPageActive();

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Without a view model nothing is inflated.
            if (ViewModel == null) return;
            menu.FindItem(Resource.Id.menu_item_clear_all)?.SetEnabled(!ViewModel.IsRecordsEmpty);
            // Only inflated while records exist: after the last record is cleared, IsRecordsEmpty
            // turns true, the menu is invalidated and rebuilt without these items.
            if (!ViewModel.IsRecordsEmpty) inflater.Inflate(Resource.Menu.SmapMenu_Submitted, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_item_clear_all)
            {
                // Started and not awaited; the tap is reported as handled at once.
                ViewModel?.ClearSuccessfulRecordsCommand.ExecuteAsync();
                return true;
            }
            else return base.OnOptionsItemSelected(item);
        }
    }
}
