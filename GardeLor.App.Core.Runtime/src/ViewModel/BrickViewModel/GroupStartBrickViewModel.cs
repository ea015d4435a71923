/*
 * Marks the start of a group and never counts as inside a visible group.
 */
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public class GroupStartBrickViewModel : MvxNotifyPropertyChanged, IBrickViewModel
    {
        public bool IsWithinVisibleGroup => false;
    }
}
