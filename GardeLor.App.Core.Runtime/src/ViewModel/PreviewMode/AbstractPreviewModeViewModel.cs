/*
 * Base view model for a preview-mode banner tied to a preview SignalR connection. It exposes
 * whether that connection is up and offers two commands: one navigates to the preview detail page
 * and the other asks the connection to reconnect. The constructor weakly subscribes to the
 * connection's property changes and re-raises every property on this view model, so IsConnected
 * bindings refresh. Subclasses only supply the two command titles.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
    public abstract class AbstractPreviewModeViewModel : MvxNotifyPropertyChanged, IPreviewModeViewModel
    {
        private readonly IPreviewSmapSignalRConnection connection;
        private readonly IMvxNavigationService navigationService;
        /// <summary>
        /// Keeping the subscription in a field keeps it alive, because a weak subscription that
        /// nothing references can be collected and then stops delivering events.
        /// </summary>
        private MvxNotifyPropertyChangedEventSubscription connectionChangedWeakSubscribe;

        protected AdvancedAsyncCommand? openPreviewModeDetailCommand;
        protected AdvancedAsyncCommand? reconnectCommand;

        protected AbstractPreviewModeViewModel(
            IPreviewSmapSignalRConnection connection,
            IMvxNavigationService navigationService)
        {
            this.connection = connection;
            this.navigationService = navigationService;

            connectionChangedWeakSubscribe = this.connection
                .WeakSubscribe((_, _) => RaiseAllPropertiesChanged());
        }

        /// <summary>
        /// Each command is built on first access and reused afterwards, so the subclass title is
        /// read only once per instance.
        /// </summary>
        public AdvancedAsyncCommand OpenPreviewModeDetailCommand =>
            openPreviewModeDetailCommand
                ??= new AdvancedAsyncCommand(OpenPreviewModeDetailCommandTitle, OpenDetailAsync);

        protected abstract string OpenPreviewModeDetailCommandTitle { get; }

        public AdvancedAsyncCommand ReconnectCommand =>
            reconnectCommand
                ??= new AdvancedAsyncCommand(ReconnectCommandTitle, ReconnectAsync);

        protected abstract string ReconnectCommandTitle { get; }

        public bool IsConnected => connection.IsConnected;

        private Task OpenDetailAsync() => navigationService.Navigate<PreviewModeDetailViewModel>();

        private Task ReconnectAsync() => connection.ReConnectAsync();

    }
}
