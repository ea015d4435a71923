/*
 * Selectable action with a command, a visibility flag, error text and error flag, which raises
 * Completed.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.Command;
using System;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser
{
    public interface IActionViewModel : IMvxNotifyPropertyChanged
    {
        AdvancedAsyncCommand Command { get; }
        string ErrorText { get; }
        bool HasError { get; }
        bool IsVisible { get; }

        event EventHandler Completed;
    }
}
