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
