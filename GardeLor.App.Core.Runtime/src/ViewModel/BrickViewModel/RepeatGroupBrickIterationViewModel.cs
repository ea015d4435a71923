/*
 * Drives the page for one iteration of a repeat group. After the base class loads the group
 * module, BrickModuleLoaded picks the iteration at the descriptor's IterationIndex and builds a
 * brick view model manager over that iteration's modules. It also subscribes to the group's
 * IterationListChanged so the header stays current. The previous, next, create and delete commands
 * all end in NavigateToIterationAsync. That method marks the current iteration NotVirgin, opens
 * this view model type for the target iteration's descriptor, then drops the subscription.
 * CloseView does the same marking and unsubscribing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using MvvmCross.Navigation;

using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Runtime.BrickViewModelCollection;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.BrickModules.RepeaterGroup;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

#nullable enable

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(RepeatGroupBrickIterationViewModel), ServiceBehaviour.NewInstance)]
    public class RepeatGroupBrickIterationViewModel : AbstractBrickDetailViewModel<
        RepeatGroupBrickModule,
        IterationModuleDescriptor>,
        IBrickContainingViewModel
    {
        private AsyncCommand? createNewIterationCommand;
        private AsyncCommand? deleteCurrentIterationCommand;
        /// <summary>
        /// The iteration shown on this page; it stays null until BrickModuleLoaded finds it in the
        /// group.
        /// </summary>
        protected IRepeatGroupIterationModule? Iteration;

        private AsyncCommand? navigateToNextIterationCommand;

        private AsyncCommand? navigateToPreviousIterationCommand;

        /// <summary>
        /// Created in BrickModuleLoaded; until then Bricks falls back to an empty collection.
        /// </summary>
        private IBrickViewModelManager? brickViewModelManager;
        private readonly IBrickViewModelManagerFactory brickViewModelManagerFactory;

        /// <summary>
        /// Raised last in BrickModuleLoaded, after the bricks exist and their virgin flags have
        /// been cleared.
        /// </summary>
        public event Action? Loaded;

        public RepeatGroupBrickIterationViewModel(
            IMvxNavigationService navigationService,
            ILogService logService,
            IUserDialogs userDialogs,
            ISmapModuleCache smapModuleCache,
            IBrickViewModelManagerFactory brickViewModelManagerFactory): base(
            navigationService,
            logService,
            userDialogs,
            smapModuleCache)
        {
            this.brickViewModelManagerFactory = brickViewModelManagerFactory;
        }

        public string? IterationHeader => Iteration?.Label;

        public bool CanNavigateToNextIteration => CanNavigateToNextIterationInternal();

        public bool CanNavigateToPreviousIteration => CanNavigateToPreviousIterationInternal();

        /// <summary>
        /// Shows a 1-based position: Index 2 in a group of 5 iterations formats with 3 and 5.
        /// </summary>
        public string? PageOverviewLabel => AppResources.RepeatGroupBrick_PageOverviewLabel.FormatWith(
            Index + 1,
            BrickModule?.Iterations.Count());

        /// <summary>
        /// Before the manager exists, each read returns a new empty collection; BrickModuleLoaded
        /// raises a change for this property so bindings read the real collection.
        /// </summary>
        public ReadOnlyObservableCollection<IBrickViewModel> Bricks =>
            brickViewModelManager?.BrickViewModels
            ?? new ReadOnlyObservableCollection<IBrickViewModel>(
                new ObservableCollection<IBrickViewModel>());

        public bool IterationLimitReached => BrickModule is not null && BrickModule.IterationLimitReached;

        /// <summary>
        /// Can-execute uses the same predicate as CanNavigateToNextIteration, so the button state
        /// and the property agree.
        /// </summary>
        public AsyncCommand NavigateToNextIterationCommand =>
            navigateToNextIterationCommand ??=
                new AsyncCommand(NavigateToNextIterationAsync, CanNavigateToNextIterationInternal);

        public AsyncCommand NavigateToPreviousIterationCommand =>
            navigateToPreviousIterationCommand ??=
                new AsyncCommand(NavigateToPreviousIterationAsync, CanNavigateToPreviousIterationInternal);

        public AsyncCommand CreateNewIterationCommand =>
            createNewIterationCommand ??= new AsyncCommand(
                CreateNewIterationAsync,
                () => !IterationLimitReached);

        public AsyncCommand DeleteCurrentIterationCommand =>
            deleteCurrentIterationCommand ??= new AsyncCommand(DeleteCurrentIterationAsync);

        /// <summary>
        /// Reading this before the navigation parameter has set ModuleDescriptor throws instead of
        /// returning a default of 0.
        /// </summary>
        internal int Index => (ModuleDescriptor ??
            throw new InvalidOperationException("Don't access Index while ModuleDescriptor is null")).IterationIndex;

        /// <summary>
        /// With 3 iterations, Index 1 gives 3 &gt; 2, which is true; Index 2 gives 3 &gt; 3, which
        /// is false. A null BrickModule makes the comparison false.
        /// </summary>
        private bool CanNavigateToNextIterationInternal() =>
            BrickModule?.Iterations.Count() > Index + 1;

        private bool CanNavigateToPreviousIterationInternal() => Index >= 1;

        /// <summary>
        /// AddEmptyIteration appends, so the new iteration is last: with 2 iterations the count
        /// becomes 3 and navigation goes to index 2.
        /// </summary>
        private Task CreateNewIterationAsync()
        {
            if (BrickModule is null)
            {
                return Task.CompletedTask;
            }

            BrickModule.AddEmptyIteration();

            return NavigateToIterationAsync(BrickModule.Iterations.Count() - 1);
        }

        private async Task DeleteCurrentIterationAsync()
        {
            DestructiveConfirmConfig confirmConfig = new DestructiveConfirmConfig()
            {
                Title = AppResources.Dialog_RepeatGroup_DeleteCurrentIteration_Title.FormatWith(IterationHeader),
                Message = AppResources.Dialog_RepeatGroup_DeleteCurrentIteration_Text,
                OkText = AppResources.Dialog_RepeatGroup_DeleteCurrentIteration_Button_Ok,
                CancelText = AppResources.Dialog_RepeatGroup_DeleteCurrentIteration_Button_Cancel
            };

            // Nothing is deleted unless the user confirms; cancelling leaves the list and the page
            // unchanged.
            if (!await userDialogs.ConfirmAsync(confirmConfig))
            {
                return;
            }

            if (BrickModule is null)
            {
                return;
            }

            // Index still comes from this page's descriptor, so after the deletion it names the
            // slot the removed iteration held.
            BrickModule.DeleteIteration(Index);

            if (Index == 0)
            {
                // If the list contains no items any more,
                // there is no iteration left to show,
                // so close the page.
                if (!BrickModule.Iterations.Any())
                {
                    await NavigationService.Close(this);
                }
                else
                {
                    // Navigate to the next page. Due to the
                    // list item being deleted, we just need
                    // to go to the page with index 0, since the
                    // next page is moved into index 0 when
                    // the list item is deleted from it.
                    await NavigateToIterationAsync(0);
                }
            }
            else
            {
                // Iterations before the deleted one keep their positions, so deleting index 3
                // moves to index 2.
                await NavigateToPreviousIterationAsync();
            }
        }

        /// <inheritdoc />
        protected override string LoadingErrorDialogMessage =>
            AppResources.Dialog_RepeatGroup_IterationLoadFailed_Text;

        /// <inheritdoc />
        protected override void BrickModuleLoaded()
        {
            // ElementAtOrDefault returns null for an index past the end, so a missing module and a
            // stale index both end in the same SmapDataReadException.
            if (BrickModule is null)
            {
                throw new SmapDataReadException("Failed loading iteration");
            }

            Iteration = BrickModule.Iterations.ElementAtOrDefault(Index);

            if (Iteration is null)
            {
                throw new SmapDataReadException("Failed loading iteration");
            }

            // Removed again in CleanUpEvents, which runs on navigation away and on close.
            BrickModule.IterationListChanged += BrickModuleOnIterationListChanged;

            brickViewModelManager = brickViewModelManagerFactory.Create(Iteration.Modules);

            RaisePropertyChanged(() => Bricks);

            // An iteration visited before has NotVirgin set, so each of its bricks that derives
            // from AbstractBrickViewModel has its virgin state cleared. Other brick view models
            // are left as they are.
            if (Iteration.NotVirgin)
            {
                foreach (IBrickViewModel brickViewModel in Bricks)
                {
                    if (brickViewModel is AbstractBrickViewModel abstractBrickViewModel)
                    {
                        abstractBrickViewModel.UnsetVirgin();
                    }
                }
            }

            Loaded?.Invoke();
        }

        private void BrickModuleOnIterationListChanged(object sender, EventArgs e) =>
            RaisePropertyChanged(() => IterationHeader);

        /// <summary>
        /// Marking the page being left NotVirgin means its bricks are un-virgined when it is loaded
        /// again. ElementAt throws for an index outside the list; the next and previous can-execute
        /// predicates keep those moves inside it.
        /// </summary>
        private async Task NavigateToIterationAsync(int index)
        {
            if (BrickModule is null)
            {
                return;
            }

            if (Iteration is not null)
            {
                Iteration.NotVirgin = true;
            }

            IRepeatGroupIterationModule iteration = BrickModule.Iterations.ElementAt(index);

            await NavigationService.Navigate<RepeatGroupBrickIterationViewModel, IterationModuleDescriptor>(iteration.ModuleDescriptor);

            // Unsubscribing only after the navigation has been awaited keeps header updates
            // flowing until the new page is shown.
            CleanUpEvents();
        }

        private Task NavigateToNextIterationAsync() => NavigateToIterationAsync(Index + 1);

        private Task NavigateToPreviousIterationAsync() => NavigateToIterationAsync(Index - 1);

        /// <inheritdoc />
        public override void CloseView()
        {
            // Closing counts as a visit, so reopening this iteration later clears its bricks'
            // virgin state.
            if (Iteration is not null)
            {
                Iteration.NotVirgin = true;
            }

            base.CloseView();
            CleanUpEvents();
        }

        private void CleanUpEvents()
        {
            if (BrickModule is not null)
            {
                BrickModule.IterationListChanged -= BrickModuleOnIterationListChanged;
            }
        }
    }
}
