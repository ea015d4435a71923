/*
 * Starts the app by handing initialization to Async.Run and then letting the MvvmCross base
 * startup continue, which ends in NavigateToFirstViewModel opening the smap list. Initialization
 * checks MigrationException first: if it is set, the user sees a migration-failure alert and the
 * exception is rethrown. Otherwise the services are started through ServiceInitializer.
 * MigrationException must be assigned before ApplicationStartup runs to take effect.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.MvxApp
{
	[Service(typeof(IMvxAppStart), ServiceBehaviour.InstancePerLifetimeScope)]
	public class AppStart : MvxAppStart
	{
		private readonly ServiceInitializer serviceInitializer;
		private readonly IUserDialogs userDialogs;
		private readonly IMvxLog mvxLog;

		public Exception MigrationException { get; set; }

		public AppStart(
			IMvxApplication app,
			IMvxNavigationService mvxNavigationService,
			ServiceInitializer serviceInitializer,
			IUserDialogs userDialogs,
			IMvxLog mvxLog)
			: base(app, mvxNavigationService)
		{
			this.serviceInitializer = serviceInitializer;
			this.userDialogs = userDialogs;
			this.mvxLog = mvxLog;
		}

		protected override Task<object?> ApplicationStartup(object? hint = null)
		{
			if (hint != null)
			{
				mvxLog.Trace("Hint ignored in default MvxAppStart");
			}

			// InitAsync is not awaited here, so base startup and first navigation are not held
			// back by service startup.
			Async.Run(InitAsync());

			return base.ApplicationStartup(hint);
		}

		protected virtual async Task InitAsync()
		{
			if (MigrationException != null)
			{
				var config = new AlertConfig
				{
					Title = AppResources.Dialog_Migration_Failed_Title,
					Message = AppResources.Dialog_Migration_Failed_Text,
					OkText = AppResources.Dialog_Migration_Failed_Button_Ok
				};
				await userDialogs.AlertAsync(config).ConfigureAwait(false);
				// Rethrown only after the alert is dismissed, and ServiceInitializer.StartAsync is
				// then never reached.
				throw MigrationException;
			}

			await serviceInitializer.StartAsync().ConfigureAwait(false);
		}

		protected override Task NavigateToFirstViewModel(object? hint = null)
		{
			// The hint is not used; the first screen is always the smap list.
			return NavigationService.Navigate<ListOfSmapsViewModel>();
		}
	}
}
