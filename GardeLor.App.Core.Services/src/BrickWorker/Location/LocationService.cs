/*
 * Turns the shared stream of device locations into a single best fix. Locate ignores null fixes
 * and stops once a fix meets the requested accuracy or the timeout passes, then emits the fix with
 * the smallest accuracy value seen. If no fix arrives within the timeout it fails with
 * TimeoutException, and a chosen fix whose latitude or longitude is out of range fails with
 * InvalidLocationException. The timeout clock starts only after the watcher connection reports
 * that it is established.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reactive.Linq;
using MvvmCross.Plugin.Location;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Reactive;

namespace GardeLor.App.Core.Services.BrickWorker.Location
{
	public class InvalidLocationException : Exception
	{
		[Localizable(false)]
		static IEnumerable<string> ErrorDetails(MvxGeoLocation location)
		{
			if (!location.Coordinates.Latitude.InRange(-90, 90))
				yield return $"Latitude with {location.Coordinates.Latitude} out of range [-90, 90]";

			if (!location.Coordinates.Longitude.InRange(-180, 180))
				yield return $"Longitude with {location.Coordinates.Longitude} out of range [-180, 180]";
		}
	}

	[Service(typeof(ILocationService), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
	public class LocationService : ILocationService
	{
		private static readonly Comparer<MvxGeoLocation> mvxGeoLocationComparer = Comparer<MvxGeoLocation>.Create(CompareMvxGeoLocationAccuracy);
		private readonly ISchedulerProvider schedulerProvider;
		private readonly ILocationWatcherConnection locationWatcherConnection;

		public LocationService(ILocationWatcherConnection locationWatcherConnection, ISchedulerProvider schedulerProvider)
		{
			if (locationWatcherConnection == null)
				throw new ArgumentNullException(nameof(locationWatcherConnection));
			if (schedulerProvider == null)
				throw new ArgumentNullException(nameof(schedulerProvider));
			this.schedulerProvider = schedulerProvider;

			this.locationWatcherConnection = locationWatcherConnection;
		}

		/// <summary>
		/// Amb keeps whichever source produces a notification first. Any location commits to the
		/// location stream, which the timeout then ends so that Min emits the best fix; if nothing
		/// arrives in time, the timeout error wins instead.
		/// </summary>
		public IObservable<MvxGeoLocation> Locate(double accuracy, TimeSpan timeout)
		{
			return locationWatcherConnection.Locations
				.Where(location => location != null)
				.TakeUntil(location => location.Coordinates.Accuracy <= accuracy)
				.TakeUntil(IsTimeExceeded(timeout))
				.Amb(ThrowTimeoutException(timeout))
				.Min(mvxGeoLocationComparer)
				.Do(EnsureValidCoordinate);
		}

		/// <summary>
		/// The extra zero-length delay schedules the end of the location stream one step after the
		/// error stream's delay fires for the same timeout, so when no fix has arrived the
		/// TimeoutException comes first.
		/// </summary>
		private IObservable<bool> IsTimeExceeded(TimeSpan timeout)
			=> locationWatcherConnection.IsEstablished
				.Where(x => x)
				.Delay(timeout, schedulerProvider.TaskPool)
				.Delay(TimeSpan.FromSeconds(0), schedulerProvider.TaskPool);

		private IObservable<MvxGeoLocation> ThrowTimeoutException(TimeSpan timeout)
			=> locationWatcherConnection.IsEstablished
				.Where(x => x)
				.Delay(timeout, schedulerProvider.TaskPool)
				.SelectMany(_ => Observable.Throw<MvxGeoLocation>(new TimeoutException()));

		private static void EnsureValidCoordinate(MvxGeoLocation location)
		{
			if (location.Coordinates.Latitude.InRange(-90, 90) && location.Coordinates.Longitude.InRange(-180, 180))
				return;

			throw new InvalidLocationException();
		}

		private static int CompareMvxGeoLocationAccuracy(MvxGeoLocation newLocation, MvxGeoLocation oldLocation)
		{
			double x;
			double y;

			if (newLocation.Coordinates.Accuracy.HasValue)
				x = newLocation.Coordinates.Accuracy.GetValueOrDefault();
			else
				return -1;

			if (oldLocation.Coordinates.Accuracy.HasValue)
				y = oldLocation.Coordinates.Accuracy.GetValueOrDefault();
			else
				return -1;

			// Smaller accuracy values sort first, so Min keeps the tighter fix. For example,
			// accuracies 12 and 30 give -1, and 12 is chosen.
			return x.CompareTo(y);
		}
	}
}
