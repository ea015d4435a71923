/*
 * Brick view model that carries a string BrickId.
 */
using System.ComponentModel;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface IIdentifiedBrickViewModel : IBrickViewModel, INotifyPropertyChanged
    {
        string BrickId { get; }
    }
}
