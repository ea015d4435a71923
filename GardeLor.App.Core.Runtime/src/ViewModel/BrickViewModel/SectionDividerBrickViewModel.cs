/*
 * Brick view model for a section divider, which carries no data and never counts as inside a
 * visible group.
 */
using MvvmCross.ViewModels;

using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public class SectionDividerBrickViewModel
        : MvxNotifyPropertyChanged, IBrickViewModel
    {
        /// <inheritdoc />
        public bool IsWithinVisibleGroup => false;
    }
}
