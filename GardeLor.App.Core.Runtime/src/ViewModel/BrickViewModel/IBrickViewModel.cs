/*
 * Minimal brick view model that raises property changes and reports whether its group is visible.
 */
using System.ComponentModel;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface IBrickViewModel : INotifyPropertyChanged
    {
        bool IsWithinVisibleGroup { get; }
    }
}
