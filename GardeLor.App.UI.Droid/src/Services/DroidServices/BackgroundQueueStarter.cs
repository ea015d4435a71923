/*
 * Starts QueueRunnerService only while this app's process is in the foreground or visible;
 * otherwise Start does nothing.
 */
using Android.App;
using Android.Content;
using MvvmCross;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;

namespace GardeLor.App.UI.Droid.Services.DroidServices
{
    [Service(typeof(IBackgroundQueueStarter), ServiceBehaviour.Singleton)]
    public class BackgroundQueueStarter : IBackgroundQueueStarter
    {
        public void Start()
        {
            if (IsInForeground)
            {
                Application.Context.StartService(new Intent(Application.Context, typeof(QueueRunnerService)));
            }
        }

        public bool IsInForeground
        {
            get
            {
                // GetMyMemoryState fills the passed info object with the current process's
                // importance, which is then compared against Foreground and Visible.
                var myProcess = new ActivityManager.RunningAppProcessInfo();
                ActivityManager.GetMyMemoryState(myProcess);
                var isForeground = myProcess.Importance == Importance.Foreground ||
                                   myProcess.Importance == Importance.Visible;
                return isForeground;
            }
        }
    }
}
