/*
 * Meets the status bar progress contract with no Android behaviour: starting and stopping progress
 * both return an already completed task with no side effects.
 */
using System.Threading.Tasks;
using Android.App;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IStatusBarService), ServiceBehaviour.Singleton)]
    public class StatusBarService : IStatusBarService
    {
        public Task StartProgressAsync()
        {
            return Task.FromResult(true);
        }

        public Task StopProgressAsync()
        {
            return Task.FromResult(true);
        }
    }
}
