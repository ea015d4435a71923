/*
 * Presents PhotoDetailViewModel full screen in the SmapHostViewModel content frame, taking all
 * behaviour from AbstractImageDetailFragment with PhotoBrickModule as its module type.
 */
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.PhotoBrick;
using GardeLor.App.Core.Services.BrickModules;


namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(typeof(SmapHostViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: PopBackStackImmediateFlag.None)]
    public class PhotoDetailFragment : AbstractImageDetailFragment<PhotoDetailViewModel, PhotoBrickModule>
    {

    }
}
