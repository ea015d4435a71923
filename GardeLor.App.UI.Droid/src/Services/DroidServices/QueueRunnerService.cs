/*
 * Android service that runs the IQueueRunner jobs on a new thread each time it is started, then
 * stops itself when they finish.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross;
using GardeLor.App.Core.Shared.Contract;

namespace GardeLor.App.UI.Droid.Services.DroidServices
{
    [Service]
    public class QueueRunnerService : Service
    {
        private readonly IQueueRunner      queueRunner;
        private          IBinder           binder;

        public QueueRunnerService()
        {
            this.queueRunner = Mvx.IoCProvider.Resolve<IQueueRunner>();
        }

        public QueueRunnerService(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
            this.queueRunner = Mvx.IoCProvider.Resolve<IQueueRunner>();
        }

        public override IBinder OnBind(Intent intent)
        {
            this.binder = new QueueServiceBinder(this);
            return this.binder;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // The async lambda is async void: the new thread ends at the first await that does not
            // complete at once, and StopSelf runs after RunJobsAsync completes.
            new Thread(new ThreadStart(async () =>
            {
                await this.queueRunner.RunJobsAsync();
                this.StopSelf();
            })).Start();

            // Sticky asks Android to recreate the service if the system kills it.
            return StartCommandResult.Sticky;
        }
    }
}
