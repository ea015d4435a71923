/*
 * Starts the service layer by resetting the queue, and lists the assemblies whose types back the
 * repository, migration, transfer and queue layers.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using GardeLor.App.Core.Repo.Storage.Migrations;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services
{
    [Service(typeof(ServiceInitializer), ServiceBehaviour.Singleton)]
    public class ServiceInitializer
    {
        private readonly QueueManager queueManager;

        public ServiceInitializer(QueueManager queueManager)
        {
            this.queueManager = queueManager ?? throw new System.ArgumentNullException(nameof(queueManager));
        }

        /// <summary>
        /// Returns the reset task without awaiting it, so its completion and any exception reach
        /// the caller.
        /// </summary>
        public Task StartAsync()
        {
            return queueManager.ResetQueueAsync();
        }

        /// <summary>
        /// Yields the assembly holding each marker type, in a fixed order; types that share an
        /// assembly yield it more than once.
        /// </summary>
        public static IEnumerable<Assembly> GetAssemblies()
        {
            yield return typeof(ISmapPackageRepo).GetTypeInfo().Assembly; // Repo
            yield return typeof(Migrator).GetTypeInfo().Assembly; // Repo.Migrations
            yield return typeof(ITransferManager).GetTypeInfo().Assembly; // Repo.Transfer
            yield return typeof(Queue.Scheduler.Queue).GetTypeInfo().Assembly; // queue
        }
    }
}
