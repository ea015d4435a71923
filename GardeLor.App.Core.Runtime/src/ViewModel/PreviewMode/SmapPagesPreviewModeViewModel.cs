/*
 * Preview banner for smap pages. It keeps the base connection handling and commands and only
 * chooses their titles from the smap-pages banner resources.
 */
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
    public class SmapPagesPreviewModeViewModel : AbstractPreviewModeViewModel
    {
        public SmapPagesPreviewModeViewModel(
            IPreviewSmapSignalRConnection connection,
            IMvxNavigationService navigationService) : base(connection, navigationService)
        {
            connection.ThrowIfNull(nameof(connection));
            navigationService.ThrowIfNull(nameof(navigationService));
        }

        /// <summary>
        /// The open-detail command takes the banner's connected text as its title, and the
        /// reconnect command takes the disconnected text.
        /// </summary>
        protected override string OpenPreviewModeDetailCommandTitle =>
            AppResources.SmapPages_PreviewModeBanner_Connected;

        protected override string ReconnectCommandTitle =>
            AppResources.SmapPages_PreviewModeBanner_Disconnected;
    }
}
