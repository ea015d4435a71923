using System;
using System.Threading;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Shared
{
    /// <summary>
    /// New instance per resolution, so each owner gets its own lock.
    /// </summary>
    [Service(typeof(ExtendedLock), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public sealed class ExtendedLock : IDisposable
    {
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        private int registeredThreads;

        private int disposeRequested;

        /// <summary>
        /// Callers queue on the semaphore, but func runs only for the one that is alone when it
        /// gets the lock; with three waiting, the earlier ones skip and the last runs.
        /// </summary>
        public async Task DoLatestWithLockAsync(Func<Task> func)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            try
            {
                Interlocked.Increment(ref registeredThreads);

                await semaphore.WaitAsync()
                    .ConfigureAwait(false);
                if (registeredThreads == 1)
                {
                    await func().ConfigureAwait(false);
                }
            }
            finally
            {
                // Runs even if WaitAsync throws. The last caller out of a lock disposed meanwhile
                // disposes the semaphore (see Dispose).
                var remaining = Interlocked.Decrement(ref registeredThreads);
                semaphore.Release();
                if (remaining == 0 && Volatile.Read(ref disposeRequested) == 1)
                {
                    semaphore.Dispose();
                }
            }
        }

        /// <summary>
        /// Callers still waiting or running keep the semaphore until the last of them leaves, so
        /// work started before the owner was disposed (a record's auto-save) still completes.
        /// </summary>
        public void Dispose()
        {
            Interlocked.Exchange(ref disposeRequested, 1);
            if (Volatile.Read(ref registeredThreads) == 0)
            {
                semaphore.Dispose();
            }
        }
    }
}
