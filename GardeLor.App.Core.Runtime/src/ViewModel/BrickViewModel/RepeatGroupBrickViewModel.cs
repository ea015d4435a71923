/*
 * Shows a repeat group inside its parent page as a list of IterationEntry rows, with commands to
 * add, remove and open iterations. Every IterationListChanged on the module raises all properties,
 * so the Iterations list is rebuilt from the module. Entries are matched back to module iterations
 * by label, and opening or adding an iteration navigates to RepeatGroupBrickIterationViewModel
 * with that iteration's descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MvvmCross.Commands;
using MvvmCross.Navigation;

using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules.RepeaterGroup;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

#nullable enable

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "RepeatGroup", ServiceBehaviour.NewInstance)]
    public class RepeatGroupBrickViewModel : AbstractBrickViewModel<
        RepeatGroupBrickModule,
        RepeatGroupBrick>
    {
        private readonly IMvxNavigationService navigationService;
        private AsyncCommand? addIterationCommand;
        private AsyncCommand<IterationEntry>? navigateToIterationCommand;
        private MvxCommand<IterationEntry>? removeIterationCommand;

        public RepeatGroupBrickViewModel(
            RepeatGroupBrickModule brickModule,
            IMvxNavigationService navigationService) : base(brickModule)
        {
            this.navigationService = navigationService;

            // Any add, delete or relabel on the module makes bindings re-read every property,
            // including the freshly built Iterations list.
            BrickModule.IterationListChanged += (_, _) => RaiseAllPropertiesChanged();
        }

        public string? Description => BrickModule.Description;

        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        public string AddIterationLabel => AppResources.RepeatGroupBrick_AddIterationLabel.FormatWith(
            BrickModule.Brick.ItemLabel);

        public bool IterationLimitReached => BrickModule.IterationLimitReached;

        public bool HasIterationSet => BrickModule.Iterations.Any();

        /// <summary>
        /// Each read builds new entries. The second argument is the inverse of IsValid, so it is
        /// true for invalid iterations. Because entries are not kept, lookups go by label rather
        /// than by reference.
        /// </summary>
        public List<IterationEntry> Iterations => BrickModule.Iterations.Select(
            iteration => new IterationEntry(
                iteration.Label,
                !iteration.IsValid,
                this)).ToList();

        public AsyncCommand AddIterationCommand =>
            addIterationCommand ??= new AsyncCommand(
                AddIterationAsync,
                () => !IterationLimitReached);

        public MvxCommand<IterationEntry> RemoveIterationCommand =>
            removeIterationCommand ??= new MvxCommand<IterationEntry>(RemoveIteration);

        public AsyncCommand<IterationEntry> NavigateToIterationCommand =>
            navigateToIterationCommand ??= new AsyncCommand<IterationEntry>(NavigateToIterationAsync);

        /// <inheritdoc />
        public override void UnsetVirgin()
        {
            // Marks every iteration NotVirgin before the base clears this brick's own state, then
            // refreshes Iterations so the rows are rebuilt from the updated modules.
            foreach (IRepeatGroupIterationModule iteration in BrickModule.Iterations)
            {
                iteration.NotVirgin = true;
            }

            base.UnsetVirgin();
            RaisePropertyChanged(() => Iterations);
        }

        /// <summary>
        /// The iteration just appended is Last, so navigation opens the new empty iteration.
        /// </summary>
        private Task AddIterationAsync()
        {
            BrickModule.AddEmptyIteration();

            return navigationService.Navigate<RepeatGroupBrickIterationViewModel, IterationModuleDescriptor>(
                BrickModule.Iterations.Last().ModuleDescriptor);
        }

        /// <summary>
        /// Uses an ordinal label match and returns the first hit, so with duplicate labels the
        /// earliest iteration wins. It returns -1 when no label matches.
        /// </summary>
        private int GetIndexOfIteration(IterationEntry iteration) =>
            Iterations.FindIndex(
                element => string.Equals(
                    element.Label,
                    iteration.Label,
                    StringComparison.Ordinal));

        /// <summary>
        /// Setting NotVirgin before navigating makes the iteration page clear its bricks' virgin
        /// state when it loads.
        /// </summary>
        private async Task NavigateToIterationAsync(IterationEntry iteration)
        {
            int index = GetIndexOfIteration(iteration);
            var iterationModule = BrickModule.Iterations.ElementAt(index);

            if (iterationModule is not null)
            {
                iterationModule.NotVirgin = true;
            }

            if (iterationModule is not null)
            {
                IterationModuleDescriptor iterationDescriptor = iterationModule.ModuleDescriptor;
                await navigationService.Navigate<RepeatGroupBrickIterationViewModel, IterationModuleDescriptor>(iterationDescriptor);
            }
        }

        /// <summary>
        /// Deletion goes by the index of the first iteration whose label matches the entry.
        /// </summary>
        private void RemoveIteration(IterationEntry iteration) =>
            BrickModule.DeleteIteration(GetIndexOfIteration(iteration));
    }
}
