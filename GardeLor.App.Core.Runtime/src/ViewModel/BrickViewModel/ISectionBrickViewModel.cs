/*
 * Section brick with settable flags for being the only section or the current section in a smap.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public interface ISectionBrickViewModel : IIdentifiedBrickViewModel
    {
        bool IsOnlySectionInSmap { get; set; }
        bool IsCurrentSection { get; set; }
    }
}
