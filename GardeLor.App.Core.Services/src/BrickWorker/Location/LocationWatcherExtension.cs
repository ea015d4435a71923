/*
 * Turns a location watcher's Location and Error events into one observable. Each location is
 * passed on, and the first error ends the stream with an MvxLocationException that wraps the
 * error.
 */
using System;
using MvvmCross.Plugin.Location;
using System.Reactive.Linq;

namespace GardeLor.App.Core.Services.BrickWorker.Location
{
	public static class LocationWatcherExtension
	{
		public static IObservable<MvxGeoLocation> ObserveLocations(this ILocationWatcher watcher)
		{
			if (watcher == null)
				throw new ArgumentNullException(nameof(watcher));

			// Event handlers are attached on subscription and detached when the subscription is
			// disposed.
			return Observable.Merge(ObserveLocationChanges(watcher), ObserveLocationErrors(watcher));
		}

		private static IObservable<MvxGeoLocation> ObserveLocationErrors(ILocationWatcher watcher)
			=> Observable.FromEvent<MvxLocationError>(
					h => watcher.Error += h,
					h => watcher.Error -= h)
				.SelectMany(error => Observable.Throw<MvxGeoLocation>(new MvxLocationException(error)));

		private static IObservable<MvxGeoLocation> ObserveLocationChanges(ILocationWatcher watcher)
			=> Observable.FromEvent<MvxGeoLocation>(
				h => watcher.Location += h,
				h => watcher.Location -= h);
	}

	public class MvxLocationException : Exception
	{
		public MvxLocationException(MvxLocationError locationError)
		{
			// A null error is rejected, so LocationError is never null.
			if (locationError == null)
				throw new ArgumentNullException(nameof(locationError));

			LocationError = locationError;
		}

		public MvxLocationError LocationError { get; }
	}
}
