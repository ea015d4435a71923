/*
 * Marks the end of a group and never counts as inside a visible group.
 */
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public class GroupEndBrickViewModel : MvxNotifyPropertyChanged, IBrickViewModel
    {
        public bool IsWithinVisibleGroup => false;
    }
}
