/*
 * Preview mode state: a connection flag plus commands to open preview details and to reconnect.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
    public interface IPreviewModeViewModel : IMvxNotifyPropertyChanged
    {
        AdvancedAsyncCommand OpenPreviewModeDetailCommand { get; }
        AdvancedAsyncCommand ReconnectCommand { get; }
        bool IsConnected { get; }
    }
}
