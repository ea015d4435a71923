/*
 * Describes a brick whose value can come from a calculation, a data binding or a default value,
 * and whether that source is active or has been edited. Two commands switch the calculation on and
 * off.
 */
using MvvmCross.Commands;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface ICalculableBrickViewModel
    {
        bool IsCalculationActive { get; }
        bool HasCalculation { get; }
        bool HasDataBinding { get; }
        bool HasDefaultValue { get; }

        bool IsDataBindingActive { get; }
        bool IsDataBindingActiveAndEdited { get; }

        bool IsDefaultValueSetAndActive { get; }
        bool IsDefaultValueSetAndEdited { get; }

        IMvxCommand ActivateCalculationCommand { get; }
        IMvxCommand DeactivateCalculationCommand { get; }
    }
}
