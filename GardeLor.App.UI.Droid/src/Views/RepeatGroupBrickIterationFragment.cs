/*
 * Shows one iteration of a repeat group as a brick list inside the host's content frame, with menu
 * items to add or delete iterations. A weak subscription on IterationLimitReached invalidates the
 * menu, and OnCreateOptionsMenu then disables the add item while the limit is reached.
 * GetBrickViewModel looks up the brick whose id is in brickIdThatChangedContext. The register and
 * unregister overrides tie HandleValuesForKilledServices to the view model's Loaded event. On a
 * back press, every top back stack entry tagged with this fragment's registered name is popped.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.UI.Droid.Helper;
using System.Linq;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(GardeLor.App.Core.Runtime.ViewModel.SmapHostViewModel),
        Resource.Id.smap_content_frame,
        true,
        Resource.Animation.fragment_enter,
        Resource.Animation.fragment_exit)]
    [Register("gardelor.app.ui.droid.views.RepeatGroupBrickIterationFragment")]
    public class RepeatGroupBrickIterationFragment : AbstractBrickListPresenterFragment<RepeatGroupBrickIterationViewModel>
    {
        protected override int FragmentId => Resource.Layout.vie_repeat_group_iteration;

        public RepeatGroupBrickIterationFragment() : base()
        {
            // Hooked up in the constructor so the check runs on every attach, including a
            // re-attach of a recreated fragment.
            this.AttachCalled += this.RemoveViewModelFromCacheIfNeeded;
        }

        private void RemoveViewModelFromCacheIfNeeded(object sender, MvxValueEventArgs<Context> e)
        {
            // A view model that is already set means there is no cache entry to discard.
            if (ViewModel is not null)
            {
                return;
            }

            // When no view model exists yet, any entry cached for this view model type under this
            // fragment's tag is taken out and dropped, so it is not reused.
            MvvmCross.Mvx.IoCProvider.Resolve<IMvxMultipleViewModelCache>()
                .GetAndClear(typeof(RepeatGroupBrickIterationViewModel), this.UniqueImmutableCacheTag);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.SmapMenuRepeatGroupIteration, menu);

            var addIterationItem = menu.FindItem(Resource.Id.repeat_group_add_iteration_item);
            // Before the view model exists, the item keeps the enabled state from the menu
            // resource.
            if (ViewModel is not null && addIterationItem is not null)
            {
                addIterationItem.SetEnabled(!ViewModel.IterationLimitReached);
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Returns null when there is no view model or no brick has the id; SingleOrDefault throws
        /// if two bricks share it.
        /// </summary>
        protected override IIdentifiedBrickViewModel? GetBrickViewModel()
            => ViewModel?.Bricks
                .OfType<IIdentifiedBrickViewModel>()
                .SingleOrDefault(b => b.BrickId == brickIdThatChangedContext);

        protected override void RegisterForHandlingResultWhenViewModelLoaded()
        {
            if (ViewModel is not null)
            {
                // Paired with the removal below; subscribing twice without removing would run the
                // handler twice per load.
                ViewModel.Loaded += this.HandleValuesForKilledServices;
            }
        }

        protected override void UnRegisterForHandlingResultWhenViewModelLoaded()
        {
            if (ViewModel is not null)
            {
                ViewModel.Loaded -= this.HandleValuesForKilledServices;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel is not { })
            {
                return;
            }

            // A weak subscription, so the view model does not keep this fragment alive; each
            // change of the flag rebuilds the menu and re-runs the enable check in
            // OnCreateOptionsMenu.
            ViewModel.WeakSubscribe(() => this.ViewModel.IterationLimitReached, (_, _) =>
            {
                this.Activity?.InvalidateOptionsMenu();
            });
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.repeat_group_add_iteration_item:
                    // The command is started and not awaited, so the menu event returns at once.
                    this.ViewModel?.CreateNewIterationCommand.ExecuteAsync();
                    return true;
                case Resource.Id.repeat_group_delete_iteration_item:
                    this.ViewModel?.DeleteCurrentIterationCommand.ExecuteAsync();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override bool OnBackPressed()
        {
            // AndroidX.Fragment.App.FragmentActivity is always passed into views
            if (this.SmapActivity?.SupportFragmentManager is not { } fragmentManager)
            {
                return false;
            }

            // the fragment stack is tagged with the class name of the fragment
            // in FragmentActivity:RegisterFragment
            if ((this.GetType().GetCustomAttributes(typeof(RegisterAttribute), true).FirstOrDefault() as RegisterAttribute) is not { } registerAttribute)
            {
                return false;
            }

            // Pops the top entry as long as it carries this fragment's name, so stacked iterations
            // are left in one press; a stack [list, iteration, iteration] ends as [list].
            while (fragmentManager.GetBackStackEntryAt(fragmentManager.BackStackEntryCount - 1).Name == registerAttribute.Name)
            {
                fragmentManager.PopBackStackImmediate();
            }

            // Reports the back press as handled even when no entry matched.
            return true;
        }
    }
}
