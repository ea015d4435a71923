// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public static class MvxCoreExtensions
    {
        public static object? MakeSafeValueCore(this Type propertyType, object? value)
            => value ?? (propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
    }
    public class MvxValueEventArgs<T> : EventArgs { public MvxValueEventArgs(T value) { Value = value; } public T Value { get; } }
    public interface IMvxMainThreadAsyncDispatcher { Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true); Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true); }
}

namespace MvvmCross.Base
{
    /// <summary>
    /// "Main thread" dispatcher for a host without a UI thread: runs the action inline on the
    /// calling thread. With maskExceptions the action's exception is reported through
    /// ExceptionMasked (or Trace) instead of faulting the returned task.
    /// </summary>
    public class MvxInlineMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public event EventHandler<Exception>? ExceptionMasked;

        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e) when (maskExceptions)
            {
                Mask(e);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public async Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (Exception e) when (maskExceptions)
            {
                Mask(e);
            }
        }

        private void Mask(Exception e)
        {
            var handler = ExceptionMasked;
            if (handler != null) handler(this, e);
            else System.Diagnostics.Trace.TraceError("MvxInlineMainThreadAsyncDispatcher: " + e);
        }
    }
}
