// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Commands
{
    using MvvmCross.Base;
    public interface IMvxCommand : System.Windows.Input.ICommand { void RaiseCanExecuteChanged(); bool CanExecute(); void Execute(); }
    public interface IMvxCommand<T> : System.Windows.Input.ICommand { void RaiseCanExecuteChanged(); bool CanExecute(T parameter); void Execute(T parameter); }
    public interface IMvxAsyncCommand : IMvxCommand { Task ExecuteAsync(object? parameter = null); }
    /// <summary>Holds ICommand.CanExecuteChanged for the commands (and 009's own commands).</summary>
    public class MvxCommandBase
    {
        /// <summary>
        /// Unlike MvvmCross's MvxCommandBase, which by default holds CanExecuteChanged subscribers
        /// through weak references, this stub keeps them as an ordinary event with strong
        /// references, and RaiseCanExecuteChanged calls them at once on the calling thread.
        /// </summary>
        public event EventHandler? CanExecuteChanged;
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action execute; private readonly Func<bool>? canExecute;
        public MvxCommand(Action execute, Func<bool>? canExecute = null) { this.execute = execute ?? throw new ArgumentNullException(nameof(execute)); this.canExecute = canExecute; }
        public bool CanExecute(object? parameter) => canExecute?.Invoke() ?? true;
        public bool CanExecute() => CanExecute(null);
        public void Execute(object? parameter) { if (CanExecute(parameter)) execute(); }
        public void Execute() => Execute(null);
    }
    public class MvxCommand<T> : MvxCommandBase, IMvxCommand, IMvxCommand<T>
    {
        private readonly Action<T> execute; private readonly Func<T, bool>? canExecute;
        public MvxCommand(Action<T> execute, Func<T, bool>? canExecute = null) { this.execute = execute ?? throw new ArgumentNullException(nameof(execute)); this.canExecute = canExecute; }
        private static T Convert(object? parameter) => (T)typeof(T).MakeSafeValueCore(parameter)!;
        public bool CanExecute(object? parameter) => canExecute == null || canExecute(Convert(parameter));
        public bool CanExecute() => CanExecute(null); public bool CanExecute(T parameter) => canExecute == null || canExecute(parameter);
        public void Execute(object? parameter) { if (CanExecute(parameter)) execute(Convert(parameter)); }
        public void Execute() => Execute(null);
        public void Execute(T parameter) { if (CanExecute(parameter)) execute(parameter); }
    }
    /// <summary>
    /// Runs an async delegate. Unless concurrent executions are allowed, CanExecute is false while
    /// it runs (CanExecuteChanged is raised at start and end). Execute does not wait; ExecuteAsync does.
    /// </summary>
    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> execute; private readonly Func<bool>? canExecute; private readonly bool allowConcurrentExecutions;
        private int running;
        public MvxAsyncCommand(Func<Task> execute, Func<bool>? canExecute = null, bool allowConcurrentExecutions = false)
        { this.execute = execute ?? throw new ArgumentNullException(nameof(execute)); this.canExecute = canExecute; this.allowConcurrentExecutions = allowConcurrentExecutions; }
        public bool IsRunning => Volatile.Read(ref running) > 0;
        public bool CanExecute(object? parameter) => (allowConcurrentExecutions || !IsRunning) && (canExecute?.Invoke() ?? true);
        public bool CanExecute() => CanExecute(null);
        public void Execute(object? parameter) => _ = ExecuteAsync(parameter);
        public void Execute() => Execute(null);
        /// <summary>
        /// Unlike MvvmCross's MvxAsyncCommand, this stub has no cancellation: there is no Cancel
        /// method and no delegate that takes a CancellationToken.
        /// </summary>
        public async Task ExecuteAsync(object? parameter = null)
        {
            if (!CanExecute(parameter)) return;
            Interlocked.Increment(ref running);
            RaiseCanExecuteChanged();
            try { await execute().ConfigureAwait(false); }
            finally { Interlocked.Decrement(ref running); RaiseCanExecuteChanged(); }
        }
    }
}
