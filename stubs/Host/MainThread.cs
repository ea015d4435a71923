// Console host: stands in for Android's main (UI) thread. The host's command loop runs
// on one thread that pumps posted callbacks, so continuations that capture the context come back
// to it, and an exception rethrown by an async void method (009 Async.Run) is reported here
// instead of ending the process.
#nullable enable annotations
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace GardeLor.Host
{
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> queue = new();
        private int threadId;

        /// <summary>Raised (on the main thread) for an exception that a posted callback threw.</summary>
        public event Action<Exception>? UnhandledException;

        public bool IsCurrent => Environment.CurrentManagedThreadId == threadId;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object? state)
        {
            try
            {
                queue.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The pump has ended (the host is quitting): run it on the pool.
                ThreadPool.QueueUserWorkItem(_ => d(state));
            }
        }

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Exception? error = null;
            Post(s =>
            {
                try { d(s); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, state);
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Runs main on this thread and pumps posted callbacks until its task ends; returns its result.</summary>
        public int Run(Func<Task<int>> main)
        {
            threadId = Environment.CurrentManagedThreadId;
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                Task<int> task;
                try
                {
                    task = main();
                }
                catch (Exception e)
                {
                    task = Task.FromException<int>(e);
                }
                task.ContinueWith(_ => queue.CompleteAdding(), TaskScheduler.Default);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        var handler = UnhandledException;
                        if (handler == null) throw;
                        handler(e);
                    }
                }
                return task.GetAwaiter().GetResult();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
