// Console host: stands in for 010 BackgroundQueueStarter + QueueRunnerService (an
// Android service that, on each start, runs IQueueRunner.RunJobsAsync on its own thread and stops
// itself when the jobs are done). The console is always "in the foreground", so every Start runs
// the jobs on a new background thread.
#nullable enable annotations
using System;
using System.Threading;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using MvvmCross;

namespace GardeLor.Host.Device
{
    [Service(typeof(IBackgroundQueueStarter), ServiceBehaviour.Singleton)]
    public class BackgroundQueueStarter : IBackgroundQueueStarter
    {
        public void Start()
        {
            var queueRunner = Mvx.IoCProvider.Resolve<IQueueRunner>();
            new Thread(async () =>
            {
                try
                {
                    await queueRunner.RunJobsAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Out.Notice("queue runner failed: " + e.GetType().Name + ": " + e.Message);
                    Out.Log("queue runner failed: " + e);
                }
            }) { IsBackground = true, Name = "queue runner" }.Start();
        }
    }
}
