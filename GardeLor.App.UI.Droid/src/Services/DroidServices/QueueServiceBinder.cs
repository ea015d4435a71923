/*
 * Binder returned from QueueRunnerService.OnBind that gives a bound client the service instance.
 */
using Android.OS;

namespace GardeLor.App.UI.Droid.Services.DroidServices
{
    public class QueueServiceBinder : Binder
    {
        public QueueRunnerService Service { get; }
        public bool IsBound { get; set; }

        public QueueServiceBinder(QueueRunnerService service)
        {
            Service = service;
        }
    }
}
