/*
 * Footer-side validation view model, adding an error text and a flag for whether that text exists.
 */
using System.ComponentModel;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface IFooterBindingViewModel : IValidatedViewModel, INotifyPropertyChanged
    {
        bool HasValidationErrorText { get; }
        string ValidationErrorText { get; }
    }
}
