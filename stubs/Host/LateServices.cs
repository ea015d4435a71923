// Console host: what 006 MvxApp registers after the container is built
// (IConnectivity, IClock, IDateTimeZoneProvider; IUserDialogs is ConsoleUserDialogs). Those late
// registrations reach only Mvx.IoCProvider callers, while view models and services get these by
// constructor injection, so the host registers them with [Service] too; the host sets
// CrossConnectivity.Current to the container's connectivity before MvxApp is created, so both
// paths give the same object.
#nullable enable annotations
using System.Collections.ObjectModel;
using GardeLor.App.Core.Shared.IoC;
using NodaTime;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace GardeLor.Host
{
    /// <summary>
    /// Stands in for Xam.Plugin.Connectivity on the device: starts connected; IsConnected can be
    /// set (raising ConnectivityChanged) to act out losing and regaining the network.
    /// </summary>
    [Service(typeof(IConnectivity), ServiceBehaviour.Singleton)]
    public class HostConnectivity : ConnectivityImplementation
    {
        public HostConnectivity() : base(true)
        {
        }
    }

    /// <summary>Stands in for the device clock: NodaTime's SystemClock.</summary>
    [Service(typeof(IClock), ServiceBehaviour.Singleton)]
    public class HostClock : IClock
    {
        public Instant GetCurrentInstant() => SystemClock.Instance.GetCurrentInstant();
    }

    /// <summary>Stands in for the device's time zones: NodaTime's TZDB provider.</summary>
    [Service(typeof(IDateTimeZoneProvider), ServiceBehaviour.Singleton)]
    public class HostDateTimeZoneProvider : IDateTimeZoneProvider
    {
        private static IDateTimeZoneProvider Tzdb => DateTimeZoneProviders.Tzdb;

        public string VersionId => Tzdb.VersionId;
        public ReadOnlyCollection<string> Ids => Tzdb.Ids;
        public DateTimeZone GetSystemDefault() => Tzdb.GetSystemDefault();
        public DateTimeZone? GetZoneOrNull(string id) => Tzdb.GetZoneOrNull(id);
        public DateTimeZone this[string id] => Tzdb[id];
    }
}
