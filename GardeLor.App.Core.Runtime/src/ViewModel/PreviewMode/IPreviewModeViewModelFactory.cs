/*
 * Builds preview mode view models from a preview SignalR connection, one kind for smap pages and
 * another for the smap start screen.
 */
using GardeLor.App.Core.Services.SmapContext;

namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
    public interface IPreviewModeViewModelFactory
    {
        IPreviewModeViewModel CreateForSmapPages(IPreviewSmapSignalRConnection connection);

        ISmapStartPreviewModeViewModel CreateForSmapStart(IPreviewSmapSignalRConnection connection);
    }
}
