/*
 * Shares one location watcher session among all subscribers. The first subscription to Locations
 * starts the watcher, marks the connection as established and then relays location events and
 * errors. When the last subscriber leaves, the connection is marked closed and the watcher is
 * stopped. An error clears the cached stream, so the next read of Locations builds a new one.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using MvvmCross.Plugin.Location;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickWorker.Location
{
	[Service(typeof(ILocationWatcherConnection), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
	public sealed class LocationWatcherConnection : ILocationWatcherConnection, IDisposable
	{
		static readonly MvxLocationOptions MvxLocationOptions = new MvxLocationOptions { Accuracy = MvxLocationAccuracy.Fine, MovementThresholdInM = 1 };
		private readonly object lockObj;
		private readonly ILocationWatcher watcher;
		private readonly BehaviorSubject<bool> isEstablished;

		private IObservable<MvxGeoLocation> locations;

		public LocationWatcherConnection(ILocationWatcher watcher)
		{
			if (watcher == null)
				throw new ArgumentNullException(nameof(watcher));

			lockObj = new object();
			// Starts as false, and because it is a BehaviorSubject it replays the current state to
			// each new subscriber.
			isEstablished = new BehaviorSubject<bool>(false);
			this.watcher = watcher;
		}

		public IObservable<MvxGeoLocation> Locations
		{
			get
			{
				lock (lockObj)
					return locations ?? (locations = GetLocations());
			}
		}

		public IObservable<bool> IsEstablished => isEstablished.AsObservable();

		public void Dispose() => isEstablished.Dispose();

		/// <summary>
		/// Location events are subscribed only after StartAsync completes. The Catch handler always
		/// rethrows, so its Select only adapts the type and subscribers still receive the error.
		/// </summary>
		private IObservable<MvxGeoLocation> GetLocations()
			=> Observable.Create<IObservable<Unit>>(observer =>
				{
					observer.OnNext(OpenConnection());
					return CloseConnection;
				})
				.Switch()
				.SelectMany(_ => watcher.ObserveLocations())
				.Catch<MvxGeoLocation, Exception>(ex => ExceptionHandler(ex).Select(_ => default(MvxGeoLocation)))
				.Publish()
				.RefCount();

		private IObservable<Unit> OpenConnection()
			=> Observable.FromAsync(() => watcher.StartAsync(MvxLocationOptions), Scheduler.CurrentThread)
				.Do(_ => isEstablished.OnNext(true));

		private void CloseConnection()
		{
			isEstablished.OnNext(false);
			watcher.Stop();
		}

		private IObservable<Unit> ExceptionHandler(Exception ex)
		{
			locations = null;
			return Observable.Throw<Unit>(ex);
		}
	}
}
