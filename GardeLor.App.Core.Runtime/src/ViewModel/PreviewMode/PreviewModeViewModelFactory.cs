/*
 * Registered as a singleton factory, it builds preview-mode banner view models for a given preview
 * connection and hands each of them the same injected navigation service. Each create method
 * checks the connection before building. One method returns a SmapPagesPreviewModeViewModel and
 * the other a SmapStartPreviewModeViewModel.
 */
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
    [Service(typeof(IPreviewModeViewModelFactory), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class PreviewModeViewModelFactory : IPreviewModeViewModelFactory
    {
        private readonly IMvxNavigationService navigationService;

        public PreviewModeViewModelFactory(IMvxNavigationService navigationService)
        {
            // The check runs before the service is stored, so a null service is caught when the
            // factory is built rather than on a later navigation.
            navigationService.ThrowIfNull(nameof(navigationService));
            
            this.navigationService = navigationService;
        }
        
        public IPreviewModeViewModel CreateForSmapPages(IPreviewSmapSignalRConnection connection)
        {
            connection.ThrowIfNull(nameof(connection));
            
            return new SmapPagesPreviewModeViewModel(connection, navigationService);
        }

        public ISmapStartPreviewModeViewModel CreateForSmapStart(IPreviewSmapSignalRConnection connection)
        {
            connection.ThrowIfNull(nameof(connection));

            return new SmapStartPreviewModeViewModel(connection, navigationService);
        }
    }
}
