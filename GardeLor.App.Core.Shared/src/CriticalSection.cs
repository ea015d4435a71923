/*
 * Provides an async mutual-exclusion scope keyed by an object: CreateAsync waits for the semaphore
 * shared by every holder of that key, and Dispose releases it. A static dictionary guarded by
 * lockObj maps the key's hash code to a SemaphoreState, which holds a one-slot SemaphoreSlim and a
 * count of live sections. When that count drops to zero, the entry is removed and its semaphore
 * disposed. Each section from CreateAsync must be disposed exactly once, typically in a using
 * block.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Shared
{
    public sealed class CriticalSection : IDisposable
    {
        /// <summary>
        /// Entries are keyed by GetHashCode, so distinct objects with equal hash codes share one
        /// semaphore.
        /// </summary>
        private static readonly Dictionary<int, SemaphoreState> semaphores = new Dictionary<int, SemaphoreState>();

        private static readonly object lockObj = new object();

        private readonly object syncObject;

        private readonly SemaphoreState current;

        private CriticalSection(object obj)
        {
            syncObject = obj;
            var handle = syncObject.GetHashCode();
            lock (lockObj)
            {
                if (!semaphores.ContainsKey(handle))
                {
                    var semaphoreSlim = new SemaphoreSlim(1, 1);
                    semaphores.Add(handle, new SemaphoreState(semaphoreSlim, syncObject));
                }

                current = semaphores[handle];
                // Counting before the wait keeps the entry alive while this caller queues. If A
                // holds the section (count 1) and B arrives (count 2), A's Dispose leaves 1,
                // releases B and keeps the entry; B's Dispose then removes it.
                current.Increment();
            }
        }

        public static async Task<CriticalSection> CreateAsync(object handle)
        {
            if (handle == null)
            {
                throw new ArgumentNullException(nameof(handle));
            }

            var lockCriticalSection = new CriticalSection(handle);
            await lockCriticalSection.current.WaitAsync()
                .ConfigureAwait(false);

            return lockCriticalSection;
        }

        public void Dispose()
        {
            try
            {
                lock (lockObj)
                {
                    current.Decrement();
                    current.Semaphore.Release();
                    if (current.RegisteredThreads != 0)
                    {
                        return;
                    }

                    semaphores.Remove(syncObject.GetHashCode());
                    current.Semaphore.Dispose();
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private class SemaphoreState
        {
            private readonly object syncObject;

            private int registeredThreads;

            public SemaphoreState(SemaphoreSlim semaphore, object syncObject)
            {
                this.syncObject = syncObject;
                Semaphore = semaphore;
            }

            public SemaphoreSlim Semaphore { get; }

            public int RegisteredThreads => registeredThreads;

            public void Decrement()
            {
                Interlocked.Decrement(ref registeredThreads);
            }

            public void Increment()
            {
                Interlocked.Increment(ref registeredThreads);
            }

            public Task WaitAsync()
            {
                return Semaphore.WaitAsync();
            }
        }
    }
}
