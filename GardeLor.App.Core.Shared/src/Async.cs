/*
 * Tracks fire-and-forget tasks so tests can wait for them, and otherwise logs their failures. In
 * test mode Run hands each task to RunInTestAsync, which merges it into the shared LastAction
 * under LockObject. WaitAllAsync later drains LastAction until nothing incomplete remains. Outside
 * test mode Run only awaits the task, reports any exception to the resolved ILogService and
 * rethrows it.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross;
using NodaTime;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Shared
{
    public static class Async
    {
        private static readonly object LockObject = new object();

        /// <summary>
        /// Holds all test-mode work not yet drained and is replaced only under LockObject; null or
        /// completed means nothing is pending.
        /// </summary>
        private static Task LastAction;

        public static bool InTest { get; internal set; }

        internal static async Task WaitAllAsync([CallerMemberName] string? caller = null, [CallerLineNumber] int callerLine = 0,
            [CallerFilePath] string? filepath = null)
        {
            var i = 1;
            // Loops because RunInTestAsync can chain more tasks onto LastAction while one snapshot
            // is awaited outside the lock. The loop ends only when a check under the lock finds
            // LastAction null or completed, and that check resets it to null. A faulted task
            // rethrows at the await and ends the wait with that exception.
            while (true)
            {
                var time = string.Format("{0:HH:mm:ss.ffff}", SystemClock.Instance.Now());
                Trace.WriteLine(
                    string.Format("{0} START Wait Async (#{1}) {2}[{3}:{4}]", time, i++, caller, filepath, callerLine));
                Task current;
                lock (LockObject)
                {
                    var before = LastAction;

                    if (before == null || before.IsCompleted)
                    {
                        LastAction = null;
                        Trace.WriteLine(string.Format("{0} END Wait Async {1}[{2}:{3}]", time, caller, filepath,
                            callerLine));
                        break;
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("{0} START Wait Async {1}[{2}]", time, caller, callerLine));
                        Trace.WriteLine(String.Format("{0} TASK state: {1}", time, LastAction.Status));
                        current = LastAction;
                    }
                }

                await current.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it, and the rethrow surfaces on the
        /// synchronization context that was current when Run started. In test mode func is started
        /// through Task.Run.
        /// </summary>
        public static async void Run(Func<Task> func, [CallerMemberName] string? caller = null,
            [CallerLineNumber] int callerLine = 0,
            [CallerFilePath] string? filepath = null)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            if (InTest)
            {
                await RunInTestAsync(Task.Run(func), caller, callerLine, filepath).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    await func().ConfigureAwait(false);
                }
                catch (System.Exception exception)
                {
                    // The service is resolved from the MvvmCross container when a failure occurs;
                    // the null-conditional skips logging if the result is null.
                    Mvx.IoCProvider.Resolve<ILogService>()?.Error(exception);
                    throw;
                }
            }
        }

        public static async void Run(Task task, [CallerMemberName] string? caller = null,
            [CallerLineNumber] int callerLine = 0,
            [CallerFilePath] string? filepath = null)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            if (InTest)
            {
                await RunInTestAsync(task, caller, callerLine, filepath).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    await task.ConfigureAwait(false);
                }
                catch (System.Exception exception)
                {
                    Mvx.IoCProvider.Resolve<ILogService>()?.Error(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Awaits the previously pending work and then the task, so a failure in either surfaces
        /// and is traced here before it is rethrown.
        /// </summary>
        [SuppressMessage("AsyncUsage.CSharp.Async.AsyncMethodNamingAnalyzer", "AsyncUsage.CSharp.Async.AsyncMethodNamingAnalyzer")]
        private static async Task RunInTestAsync(Task task, string? caller, int callerLine, string? filepath)
        {
            try
            {
                Trace.WriteLine(string.Format("{0:HH:mm:ss.ffff} Start Async {1}[{2}:{3}]", SystemClock.Instance.Now(), caller,
                    filepath, callerLine));
                Task? oldTask = null;

                // This block runs synchronously before the first await, so the task is already in
                // LastAction when Run returns to its caller. For example, with A still pending,
                // adding B sets LastAction to WhenAll(A, B), and WaitAllAsync then waits for both.
                lock (LockObject)
                {
                    if (LastAction != null && !LastAction.IsCompleted)
                    {
                        oldTask = LastAction;
                        LastAction = Task.WhenAll(new[] { oldTask, task });
                    }
                    else
                    {
                        LastAction = task;
                    }
                }

                await Task.Delay(2).ConfigureAwait(false);

                if (oldTask != null)
                {
                    await oldTask.ConfigureAwait(false);
                }

                await task.ConfigureAwait(false);

                Trace.WriteLine(string.Format("{0:HH:mm:ss.ffff} End Async {1}[{3}:{2}]", SystemClock.Instance.Now(), caller,
                    callerLine, filepath));
            }
            catch (System.Exception exception)
            {
                Trace.WriteLine(exception, "Exception bei Async Run beim ausführen ");
                throw;
            }
        }
    }
}
