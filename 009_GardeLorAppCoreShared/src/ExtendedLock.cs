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
                // Runs even if WaitAsync throws.
                Interlocked.Decrement(ref registeredThreads);
                semaphore.Release();
            }
        }

        public void Dispose()
        {
            semaphore.Dispose();
        }
    }
}
