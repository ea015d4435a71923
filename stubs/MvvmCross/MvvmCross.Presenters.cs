// Stand-in for the unserved library MvvmCross: the presenter seam of the navigation service
// (MvvmCross.Navigation.MvxNavigationService hands every view model to it). Written for this port;
// the host (console, tests) implements it. Not the Android presenter of MvvmCross.Platforms.Android.
#nullable enable annotations
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>
    /// Shows and closes the "views" of view models. The navigation service has already created the
    /// view model, run Prepare/Initialize and keeps the stack and the view lifecycle calls; these
    /// methods are notifications and must not call back into the service's Close/Navigate for the
    /// same view model. Returning false from Show/Close makes the navigation report failure.
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(IMvxViewModel viewModel);
        Task<bool> Close(IMvxViewModel viewModel);
        /// <summary>Hints the service does not handle itself (every hint except MvxPopPresentationHint).</summary>
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}
