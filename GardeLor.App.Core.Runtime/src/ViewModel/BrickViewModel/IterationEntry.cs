/*
 * One row of a repeat group, with a label and a validation-error flag that are fixed at
 * construction. Its remove command does not remove anything itself. It hands this entry to the
 * owning repeat group view model's RemoveIterationCommand, which does the work.
 */
using System;
using MvvmCross.Commands;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public class IterationEntry
    {
        private readonly RepeatGroupBrickViewModel baseViewModel;

        /// <summary>
        /// Created lazily on first access of RemoveIterationCommand.
        /// </summary>
        private MvxCommand removeIterationCommand;

        public IterationEntry(string iterationLabel, bool showValidationError, RepeatGroupBrickViewModel baseViewModel)
        {
            if (iterationLabel == null)
            {
                throw new ArgumentNullException(nameof(iterationLabel));
            }

            if (baseViewModel == null)
            {
                throw new ArgumentNullException(nameof(baseViewModel));
            }

            this.baseViewModel = baseViewModel;
            Label = iterationLabel;
            HasValidationErrors = showValidationError;
        }

        public string Label { get; }

        public bool HasValidationErrors { get; }

        public MvxCommand RemoveIterationCommand => removeIterationCommand ?? (removeIterationCommand = new MvxCommand(RemoveIteration));

        private void RemoveIteration()
        {
            // The entry itself is the parameter, so the owning view model can tell which iteration
            // to drop.
            baseViewModel.RemoveIterationCommand.Execute(this);
        }
    }
}
