/*
 * Base for view models that report validation errors and raise property changes.
 */
using System.ComponentModel;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface IValidatedViewModel : INotifyPropertyChanged
    {
        bool HasValidationErrors { get; }
    }
}
