/*
 * Shows the task list as a drawer screen with a reload menu item. While the view model reports
 * IsLoadingRoamingRecords, an inflated progress view replaces that item's icon. The fragment
 * listens to the view model's PropertyChanged from OnViewModelSet until OnDetach, and starts or
 * stops the item's action view when the loading flag changes. Requests that arrive while the
 * fragment is not attached are recorded in pending flags and replayed in OnAttach. reloadItem is
 * only found in OnPrepareOptionsMenu. That method therefore checks the loading flag again, so an
 * action view requested before the menu existed is still shown.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;
using GardeLor.App.Core.Runtime.ViewModel;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.topLevelLayout,
        AddToBackStack = true)]
    [Register("gardelor.app.ui.droid.views.SmapTasksFragment")]
    public class SmapTasksFragment : BaseDrawerFragment<SmapTasksViewModel>
    {
        /// <summary>
        /// The reload item is captured when the menu is prepared. Until then, starting or stopping
        /// the animation has no visible effect.
        /// </summary>
        private IMenuItem? reloadItem;
        private View? animatedMenuItem;
        /// <summary>
        /// True between OnAttach and OnDetach. Inflation through the fragment's LayoutInflater is
        /// only attempted while it is true.
        /// </summary>
        private bool isAttached;

        private bool startMenuAnimationPending;
        private bool stopMenuAnimationPending;
        protected override int FragmentId => Resource.Layout.existing_smap_tasks_view;

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Enables the options-menu callbacks that create and prepare the reload item.
            HasOptionsMenu = true;

            return view;
        }

        public override void SetActiveMenuEntry(SmapMenuFragment smapMenuFragment)
            => smapMenuFragment.SetTaskPageActive();

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.refresh_menu, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            if (ViewModel == null)
                return;

            reloadItem = menu.FindItem(Resource.Id.reloadMenuItem);
            // Reloading is offered only when there are records. An empty list leaves the item
            // disabled.
            reloadItem?.SetEnabled(!ViewModel.IsRecordsEmpty);

            // This covers loading that started before the menu existed, which is the moment
            // reloadItem is first available to receive the action view.
            if (ViewModel.IsLoadingRoamingRecords)
            {
                StartMenuAnimation();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.reloadMenuItem)
            {
                // The reload command is started without awaiting it, and the selection counts as
                // handled straight away. Progress then shows through the loading-flag changes.
                ViewModel?.ReloadEntriesCommand.ExecuteAsync();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
        
        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel == null)
                return;

            // If loading is already under way when the view model arrives, the animation is
            // requested at once instead of waiting for the next change.
            if (ViewModel.IsLoadingRoamingRecords)
            {
                StartMenuAnimation();
            }

            ViewModel.PropertyChanged += HandleViewModelPropertyChanged;
        }

        /// <summary>
        /// Reacts only to changes of IsLoadingRoamingRecords while the fragment is attached. true
        /// starts the reload animation and false stops it.
        /// </summary>
        void HandleViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs? args)
        {
            if (ViewModel == null)
                throw new InvalidOperationException("ViewModel is null");

            if (IsDetached)
                return;

            // The property name is taken through the generic base view model type, where
            // IsLoadingRoamingRecords is declared.
            if (args?.PropertyName != nameof(AbstractServerSmapRecordsViewModel<TaskRecordEntryViewModel>.IsLoadingRoamingRecords))
                return;

            if (ViewModel.IsLoadingRoamingRecords)
            {
                StartMenuAnimation();
            }
            else
            {
                StopMenuAnimation();
            }
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            isAttached = true;

            // Requests deferred while detached are replayed here, start before stop.
            if (startMenuAnimationPending)
                StartMenuAnimation();
            if (stopMenuAnimationPending)
                StopMenuAnimation();
        }

        public override void OnDetach()
        {
            // The handler is removed before the fragment detaches, so view-model changes no longer
            // reach a detached fragment.
            if (ViewModel != null)
                ViewModel.PropertyChanged -= HandleViewModelPropertyChanged;
            
            base.OnDetach();

            isAttached = false;
        }

        private void StartMenuAnimation()
        {
            // While detached, the start is only remembered so that OnAttach can replay it.
            if (!isAttached)
            {
                startMenuAnimationPending = true;
                return;
            }

            var inflater = LayoutInflater;
            // The reload layout is inflated without a parent and set as the item's action view,
            // replacing its icon while loading.
            animatedMenuItem = inflater!.Inflate(Resource.Layout.existing_smap_tasks_reload_view, null);
            reloadItem?.SetActionView(animatedMenuItem);
        }

        private void StopMenuAnimation()
        {
            // A stop while detached records the stop and cancels any pending start.
            if (!isAttached)
            {
                stopMenuAnimationPending = true;
                startMenuAnimationPending = false;
                return;
            }

            // Clearing the action view brings the reload item's normal icon back.
            animatedMenuItem?.ClearAnimation();
            reloadItem?.SetActionView(null);
        }
    }
}
