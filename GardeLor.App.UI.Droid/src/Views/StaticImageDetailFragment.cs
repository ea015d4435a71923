/*
 * Places the detail screen for a static image brick in the host's top-level container and adds it
 * to the back stack. All behaviour comes from the generic image detail base class.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Services.BrickModules;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// With AddToBackStack set, Back returns to the screen that opened this detail view.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.topLevelLayout,
        AddToBackStack = true)]
    public class StaticImageDetailFragment : AbstractImageDetailFragment<StaticImageDetailViewModel, StaticImageBrickModule>
    {
    }
}
