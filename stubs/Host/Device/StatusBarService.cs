// Console host: stands in for 010 StatusBarService (Android shows no status bar
// progress). Prints a notice when background progress starts and stops.
#nullable enable annotations
using System.Threading.Tasks;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IStatusBarService), ServiceBehaviour.Singleton)]
    public class StatusBarService : IStatusBarService
    {
        public Task StartProgressAsync()
        {
            Out.Log("status bar: progress started");
            return Task.CompletedTask;
        }

        public Task StopProgressAsync()
        {
            Out.Log("status bar: progress stopped");
            return Task.CompletedTask;
        }
    }
}
