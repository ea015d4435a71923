using System;
using System.ComponentModel;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Commands;

namespace GardeLor.App.Core.Shared.Command
{
    /// <summary>
    /// Async command, with the ability to wait for the execution to finish
    /// before continuing with other actions.
    /// </summary>
    /// <typeparam name="TInput">Use <see cref="VoidType"/> if no parameters needed(!)</typeparam>
    public class AsyncCommand<TInput> : MvxCommandBase, IMvxCommand
    {
        private readonly Func<TInput, Task> execute;
        private readonly Func<TInput, bool> canExecute;
     
        /// <summary>
        /// A null canExecute means the command is always executable.
        /// </summary>
        public AsyncCommand(Func<TInput, Task> execute, Func<TInput, bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // The untyped parameter is converted through MakeSafeValueCore before the cast, so a
            // null parameter for a value-type TInput is handled by that conversion instead of a
            // bare cast.
            return this.canExecute == null || this.canExecute.Invoke((TInput)typeof(TInput).MakeSafeValueCore(parameter));
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        [Obsolete("Do not call this method, use ExecuteAsync().")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Execute()
        {
            Execute(null);
        }

        [Obsolete("Do not call this method, use ExecuteAsync(parameter).")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Execute(object parameter)
        {
            // Fire-and-forget path for callers that only know ICommand; the returned task is
            // handed to Async.Run and cannot be awaited here.
            Async.Run(ExecuteAsync(parameter));
        }

        /// <summary>
        /// Executes the command as a <see cref="Task" />.
        /// This enables the caller to wait for the asynchronous operation to complete.
        /// </summary>
        /// <param name="parameter">Parameters.</param>
        /// <returns>Task for executions.</returns>
        public Task ExecuteAsync(object parameter)
        {
            // The guard is checked again at execution time, so a stale binding cannot run the
            // delegate when it is no longer allowed.
            if (!CanExecute(parameter))
            {
                // A refused execution returns a completed task, so awaiting callers continue as if
                // nothing happened and get no error.
                return Task.CompletedTask;
            }

            // The parameter goes through the same conversion as in CanExecute, so both see the
            // same value.
            return this.execute((TInput)typeof(TInput).MakeSafeValueCore(parameter));
        }
    }

    /// <summary>
    /// Async command, with the ability to wait for the execution to finish
    /// before continuing with other actions.
    /// </summary>
    public class AsyncCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Func<Task> execute;
        private readonly Func<bool> canExecute;

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // The parameter is ignored; this non-generic command only consults the parameterless
            // guard.
            return this.canExecute == null || this.canExecute.Invoke();
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        [Obsolete("Do not call this method, use ExecuteAsync(parameter).")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Execute(object parameter)
        {
            Async.Run(ExecuteAsync(parameter));
        }

        [Obsolete("Do not call this method, use ExecuteAsync().")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Executes the command as a <see cref="Task" />.
        /// This enables the caller to wait for the asynchronous operation to complete.
        /// </summary>
        /// <returns>Task for executions.</returns>
        public Task ExecuteAsync()
        {
            return ExecuteAsync(null);
        }

        /// <summary>
        /// Executes the command as a <see cref="Task" />.
        /// This enables the caller to wait for the asynchronous operation to complete.
        /// </summary>
        /// <param name="parameter">Parameters.</param>
        /// <returns>Task for executions.</returns>
        public Task ExecuteAsync(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return Task.CompletedTask;
            }

            // The delegate's own task is returned unwrapped, so its exceptions reach whoever
            // awaits ExecuteAsync.
            return this.execute();
        }
    }
}
