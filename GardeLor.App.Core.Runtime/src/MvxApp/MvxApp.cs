/*
 * Registers the dialog, connectivity, clock and time zone singletons in the MvvmCross container at
 * construction. It also subscribes to connectivity changes so the queue managed by QueueManager is
 * reset whenever the device reconnects.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using NodaTime;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.MvxApp
{
	[Service(typeof(MvxApp), ServiceBehaviour.InstancePerLifetimeScope)]
	public class MvxApp : MvvmCross.ViewModels.MvxApplication
	{
		public MvxApp()
		{
			Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
			Mvx.IoCProvider.RegisterSingleton<IConnectivity>(() => CrossConnectivity.Current);
			Mvx.IoCProvider.RegisterSingleton<IClock>(() => SystemClock.Instance);
			Mvx.IoCProvider.RegisterSingleton<IDateTimeZoneProvider>(() => DateTimeZoneProviders.Tzdb);
			CrossConnectivity.Current.ConnectivityChanged += CurrentOnConnectivityChanged;
		}

		private void CurrentOnConnectivityChanged(object sender, ConnectivityChangedEventArgs connectivityChangedEventArgs)
		{
			// Losing the connection does nothing; only regaining it resets the queue.
			if (!connectivityChangedEventArgs.IsConnected)
			{
				return;
			}

			// QueueManager is resolved when the event fires, not in the constructor.
			Async.Run(Mvx.IoCProvider.Resolve<QueueManager>().ResetQueueAsync());
		}
	}
}
