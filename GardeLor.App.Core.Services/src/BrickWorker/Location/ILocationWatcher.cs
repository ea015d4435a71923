using MvvmCross.Plugin.Location;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.BrickWorker.Location
{
    // Introducing own interface because MvxCurrentLocationWatcher doesn't implement
    // a proper (exctracted) interface.
    public interface ILocationWatcher
    {
        /// <summary>
        /// Raised for each new position; the value may be null.
        /// </summary>
        event Action<MvxGeoLocation?> Location;
        event Action<MvxLocationError?> Error;
        /// <summary>
        /// Stop must be called to end watching; otherwise location updates keep arriving.
        /// </summary>
        Task StartAsync(MvxLocationOptions mvxLocationOptions);
        void Stop();
    }

    /// <summary>
    /// A shared view of a location watcher exposed as observables, so several subscribers can use
    /// one watcher.
    /// </summary>
    public interface ILocationWatcherConnection
    {
        /// <summary>
        /// Observable stream of locations.
        /// After subscribing it will send an initial location if available.
        /// </summary>
        IObservable<MvxGeoLocation?> Locations { get; }

        /// <summary>
        /// Observable stream that sends a flag after subscribing indicating whether the connection
        /// has been established.
        /// </summary>
        IObservable<bool> IsEstablished { get; }
    }
}
