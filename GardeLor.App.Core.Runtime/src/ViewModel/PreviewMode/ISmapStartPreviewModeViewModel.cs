/*
 * Smap start preview mode that adds a connection hint text.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
    public interface ISmapStartPreviewModeViewModel : IPreviewModeViewModel
    {
        string PreviewModeConnectionHint { get; }
    }
}
