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
    public interface IMvxCommand : System.Windows.Input.ICommand { void RaiseCanExecuteChanged(); bool CanExecute(); void Execute(); }
    public interface IMvxCommand<T> : System.Windows.Input.ICommand { void RaiseCanExecuteChanged(); bool CanExecute(T parameter); void Execute(T parameter); }
    public interface IMvxAsyncCommand : IMvxCommand { Task ExecuteAsync(object? parameter = null); }
    public class MvxCommandBase
    {
        public event EventHandler? CanExecuteChanged;
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action execute; private readonly Func<bool>? canExecute;
        public MvxCommand(Action execute, Func<bool>? canExecute = null) { this.execute = execute; this.canExecute = canExecute; }
        public bool CanExecute(object? parameter) => canExecute?.Invoke() ?? true;
        public bool CanExecute() => CanExecute(null);
        public void Execute(object? parameter) { if (CanExecute(parameter)) execute(); }
        public void Execute() => Execute(null);
    }
    public class MvxCommand<T> : MvxCommandBase, IMvxCommand, IMvxCommand<T>
    {
        private readonly Action<T> execute; private readonly Func<T, bool>? canExecute;
        public MvxCommand(Action<T> execute, Func<T, bool>? canExecute = null) { this.execute = execute; this.canExecute = canExecute; }
        public bool CanExecute(object? parameter) => canExecute == null || canExecute((T)parameter!);
        public bool CanExecute() => CanExecute(null); public bool CanExecute(T parameter) => CanExecute((object?)parameter);
        public void Execute(object? parameter) => execute((T)parameter!); public void Execute() => Execute(null); public void Execute(T parameter) => execute(parameter);
    }
    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> execute; private readonly Func<bool>? canExecute;
        public MvxAsyncCommand(Func<Task> execute, Func<bool>? canExecute = null, bool allowConcurrentExecutions = false) { this.execute = execute; this.canExecute = canExecute; }
        public bool CanExecute(object? parameter) => canExecute?.Invoke() ?? true; public bool CanExecute() => CanExecute(null);
        public void Execute(object? parameter) => _ = execute(); public void Execute() => Execute(null);
        public Task ExecuteAsync(object? parameter = null) => execute();
    }
}
