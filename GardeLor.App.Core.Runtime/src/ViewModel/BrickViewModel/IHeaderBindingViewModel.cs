/*
 * Header data for a brick: title, hint, required flag and markers for calculation or default
 * value, plus validation state from IValidatedViewModel. HasDataBinding remains, marked obsolete.
 */
using System.ComponentModel;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface IHeaderBindingViewModel : IValidatedViewModel, INotifyPropertyChanged
    {
        bool HasCalculation { get; }
        bool IsCalculationActive { get; }

        [System.Obsolete( "use HasCalculation instead" )]
        bool HasDataBinding { get; }
	    bool HasDefaultValue { get; }

        string Header { get; }
        string HeaderHint { get; }

        bool IsRequired { get; }
    }
}
