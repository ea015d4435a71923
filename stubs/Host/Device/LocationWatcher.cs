// Console host: stands in for 010 DroidLocationWatcherMediator (fused / Android
// location provider). The position is one the user types ("lat,lon[,altitude[,accuracy]]"), or the
// one given with --location. It is delivered once, shortly after StartAsync (the caller subscribes
// to Location when StartAsync has completed). An empty answer gives no position (as a device
// without a fix: no event).
#nullable enable annotations
using System;
using System.Globalization;
using System.Threading.Tasks;
using GardeLor.App.Core.Services.BrickWorker.Location;
using GardeLor.App.Core.Shared.IoC;
using MvvmCross.Plugin.Location;

namespace GardeLor.Host.Device
{
    [Service(typeof(ILocationWatcher), ServiceBehaviour.Singleton)]
    public sealed class LocationWatcher : ILocationWatcher
    {
        private int generation;

        public event Action<MvxGeoLocation?>? Location;
        public event Action<MvxLocationError?>? Error;

        public async Task StartAsync(MvxLocationOptions mvxLocationOptions)
        {
            var text = HostEnvironment.Location;
            while (text == null)
            {
                Out.Line("[location] type the position: lat,lon[,altitude[,accuracy m]] (empty line = no position)");
                Out.Write("location> ");
                text = await ConsoleInput.ReadAnswerAsync().ConfigureAwait(false) ?? string.Empty;
                if (text.Trim().Length > 0 && Parse(text) == null)
                {
                    Out.Notice("location: not a position");
                    text = null;
                }
            }

            var location = Parse(text);
            if (location == null) return;
            var mine = ++generation;
            _ = Task.Run(async () =>
            {
                await Task.Delay(100).ConfigureAwait(false);
                if (mine != generation) return; // stopped or restarted meanwhile
                if (location != null) Location?.Invoke(location);
            });
        }

        public void Stop() => generation++;

        public static MvxGeoLocation? Parse(string text)
        {
            var parts = text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return null;
            var numbers = new double[parts.Length];
            for (var i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])) return null;
            if (numbers[0] < -90 || numbers[0] > 90 || numbers[1] < -180 || numbers[1] > 180) return null;
            return new MvxGeoLocation
            {
                Coordinates = new MvxCoordinates
                {
                    Latitude = numbers[0],
                    Longitude = numbers[1],
                    Altitude = parts.Length > 2 ? numbers[2] : null,
                    Accuracy = parts.Length > 3 ? numbers[3] : 5,
                },
                Timestamp = DateTimeOffset.Now,
            };
        }
    }
}
