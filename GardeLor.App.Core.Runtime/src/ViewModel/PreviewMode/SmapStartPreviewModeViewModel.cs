/*
 * Start-screen preview-mode banner that fills the base class's command titles from localized
 * resources and picks its hint text from the base's IsConnected state.
 */
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
	public class SmapStartPreviewModeViewModel :
		AbstractPreviewModeViewModel,
		ISmapStartPreviewModeViewModel
	{
		public SmapStartPreviewModeViewModel(
			IPreviewSmapSignalRConnection connection,
			IMvxNavigationService navigationService)
			: base(connection, navigationService)
		{
		}

		/// <summary>
		/// Evaluated on each read, so it gives the connected or disconnected text for whatever
		/// IsConnected holds at that moment.
		/// </summary>
		public string PreviewModeConnectionHint =>
			IsConnected ?
				AppResources.SmapStart_PreviewModeBanner_Connected :
				AppResources.SmapStart_PreviewModeBanner_Disconnected;

		protected override string OpenPreviewModeDetailCommandTitle =>
			AppResources.SmapStart_PreviewModeBanner_OpenDetailButton_Label;

		protected override string ReconnectCommandTitle =>
			AppResources.SmapStart_PreviewModeBanner_ConnectButton_Label;
	}
}
