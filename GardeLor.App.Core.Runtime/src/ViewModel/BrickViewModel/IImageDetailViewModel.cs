/*
 * Data for an image detail view: file path, preview file name and brick header, with commands to
 * open the drawing view and to reset the brick.
 */
using MvvmCross.Commands;
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface IImageDetailViewModel
    {
        string FilePath { get; }
        AsyncCommand OpenPhotoDrawingViewCommand { get; }
        MvxAsyncCommand ResetBrickCommand { get; }
	    string BrickHeader { get; }
        string FileNameForPreview { get; }
    }
}
