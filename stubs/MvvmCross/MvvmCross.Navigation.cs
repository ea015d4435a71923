// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
// MvxNavigationService is a small working navigation service for this port (see its summary).
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Navigation
{
    using MvvmCross.ViewModels;
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult?> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>;
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult? result, CancellationToken cancellationToken = default);
        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
    }
}

namespace MvvmCross.Navigation
{
    using System.Linq;
    using MvvmCross.IoC;
    using MvvmCross.Presenters;
    using MvvmCross.Presenters.Hints;
    using MvvmCross.ViewModels;

    /// <summary>
    /// Navigation over a stack of view models. Navigate creates the view model with
    /// IMvxIoCProvider.IoCConstruct (the provider given to the constructor, else Mvx.IoCProvider),
    /// runs Init(bundle), Start(), Prepare(), Prepare(param), starts Initialize() (stored as
    /// InitializeTask, not awaited: a presenter that wants the loaded state awaits
    /// InitializeTask.TaskCompleted), then ViewCreated, ViewAppearing, Presenter.Show, ViewAppeared.
    /// The previous top gets ViewDisappearing/ViewDisappeared before, and ViewAppearing/ViewAppeared
    /// again when it is on top after a close. Close runs ViewDisappearing, Presenter.Close,
    /// ViewDisappeared, ViewDestroy(true). Navigate&lt;TVM,TParam,TResult&gt; completes with the value
    /// given to Close&lt;TResult&gt;, or default when the view model is closed otherwise.
    /// MvxPopPresentationHint is handled here (closes everything above the newest view model of
    /// that type); other hints go to Presenter.ChangePresentation.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxIoCProvider? iocProvider;
        private readonly List<IMvxViewModel> stack = new();
        private readonly object gate = new();

        public MvxNavigationService() { }

        public MvxNavigationService(IMvxIoCProvider iocProvider) { this.iocProvider = iocProvider; }

        /// <summary>Set by the host. Without one, Show/Close succeed with no view.</summary>
        public IMvxViewPresenter? Presenter { get; set; }

        /// <summary>Raised when a view model's Initialize fails (the navigation itself has already returned).</summary>
        public event EventHandler<MvxViewModelExceptionEventArgs>? InitializeFailed;

        /// <summary>Raised after a view model was shown or closed (Stack already updated).</summary>
        public event EventHandler? StackChanged;

        /// <summary>The open view models, bottom first.</summary>
        public IReadOnlyList<IMvxViewModel> Stack { get { lock (gate) return stack.ToList(); } }

        public IMvxViewModel? Top { get { lock (gate) return stack.Count == 0 ? null : stack[stack.Count - 1]; } }

        protected IMvxIoCProvider IoCProvider
            => iocProvider ?? MvvmCross.Mvx.IoCProvider ?? throw new InvalidOperationException("Mvx.IoCProvider is not set");

        public Task<bool> Navigate<TViewModel>(IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken, vm => ((IMvxViewModel<TParameter>)vm).Prepare(param));

        public async Task<TResult?> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
        {
            var completion = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
            var shown = await Navigate(typeof(TViewModel), presentationBundle, cancellationToken, vm =>
            {
                ((IMvxViewModelResult<TResult>)vm).CloseCompletionSource = completion;
                ((IMvxViewModel<TParameter>)vm).Prepare(param);
            }).ConfigureAwait(false);
            if (!shown) return default;

            using (cancellationToken.Register(() => completion.TrySetCanceled()))
            {
                try
                {
                    var result = await completion.Task.ConfigureAwait(false);
                    return result is TResult typed ? typed : default;
                }
                catch (OperationCanceledException)
                {
                    return default;
                }
            }
        }

        /// <summary>Navigates to a view model type without parameter (for hosts and tests).</summary>
        public Task<bool> Navigate(Type viewModelType, IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default)
            => Navigate(viewModelType, presentationBundle, cancellationToken, null);

        /// <summary>Shows a view model that already exists (lifecycle as for a new one, without construction).</summary>
        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle? presentationBundle = null, CancellationToken cancellationToken = default)
            => ShowAsync(viewModel, presentationBundle, cancellationToken, null);

        protected virtual async Task<bool> Navigate(Type viewModelType, IMvxBundle? presentationBundle, CancellationToken cancellationToken, Action<IMvxViewModel>? prepare)
        {
            if (viewModelType == null) throw new ArgumentNullException(nameof(viewModelType));
            cancellationToken.ThrowIfCancellationRequested();
            var viewModel = (IMvxViewModel)IoCProvider.IoCConstruct(viewModelType);
            return await ShowAsync(viewModel, presentationBundle, cancellationToken, prepare).ConfigureAwait(false);
        }

        private async Task<bool> ShowAsync(IMvxViewModel viewModel, IMvxBundle? presentationBundle, CancellationToken cancellationToken, Action<IMvxViewModel>? prepare)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            viewModel.Init(presentationBundle ?? new MvxBundle());
            viewModel.Start();
            viewModel.Prepare();
            prepare?.Invoke(viewModel);
            var initializeTask = MvxNotifyTask.Create(viewModel.Initialize,
                e => InitializeFailed?.Invoke(this, new MvxViewModelExceptionEventArgs(viewModel, e)));
            if (viewModel is MvxViewModel mvxViewModel) mvxViewModel.InitializeTask = initializeTask;
            if (cancellationToken.IsCancellationRequested) return false;

            var previous = Top;
            previous?.ViewDisappearing();
            viewModel.ViewCreated();
            viewModel.ViewAppearing();
            lock (gate) stack.Add(viewModel);
            bool shown;
            try
            {
                shown = Presenter == null || await Presenter.Show(viewModel).ConfigureAwait(false);
            }
            catch
            {
                lock (gate) stack.Remove(viewModel);
                previous?.ViewAppearing();
                throw;
            }
            if (!shown)
            {
                lock (gate) stack.Remove(viewModel);
                viewModel.ViewDestroy(true);
                previous?.ViewAppearing();
                previous?.ViewAppeared();
                return false;
            }
            previous?.ViewDisappeared();
            viewModel.ViewAppeared();
            StackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
            => CloseCore(viewModel, false, null);

        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult? result, CancellationToken cancellationToken = default)
            => CloseCore(viewModel, true, result);

        protected virtual async Task<bool> CloseCore(IMvxViewModel viewModel, bool hasResult, object? result)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            bool wasTop;
            lock (gate)
            {
                if (!stack.Contains(viewModel))
                {
                    CompleteResult(viewModel, hasResult, result);
                    return false;
                }
                wasTop = ReferenceEquals(stack[stack.Count - 1], viewModel);
            }

            viewModel.ViewDisappearing();
            var closed = Presenter == null || await Presenter.Close(viewModel).ConfigureAwait(false);
            if (!closed)
            {
                viewModel.ViewAppearing();
                viewModel.ViewAppeared();
                return false;
            }

            IMvxViewModel? newTop;
            lock (gate)
            {
                stack.Remove(viewModel);
                newTop = stack.Count == 0 ? null : stack[stack.Count - 1];
            }
            viewModel.ViewDisappeared();
            viewModel.ViewDestroy(true);
            CompleteResult(viewModel, hasResult, result);
            if (wasTop && newTop != null)
            {
                newTop.ViewAppearing();
                newTop.ViewAppeared();
            }
            StackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private static void CompleteResult(IMvxViewModel viewModel, bool hasResult, object? result)
        {
            var resultInterface = viewModel.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxViewModelResult<>));
            if (resultInterface?.GetProperty(nameof(IMvxViewModelResult<object>.CloseCompletionSource))?.GetValue(viewModel)
                is not TaskCompletionSource<object?> source) return;
            if (hasResult) source.TrySetResult(result);
            else source.TrySetCanceled();
        }

        public virtual async Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
        {
            if (hint == null) throw new ArgumentNullException(nameof(hint));
            if (hint is MvxPopPresentationHint pop)
                return await PopTo(pop.ViewModelToPopTo).ConfigureAwait(false);
            return Presenter != null && await Presenter.ChangePresentation(hint).ConfigureAwait(false);
        }

        /// <summary>
        /// Closes, top first, every view model above the newest one of the given type (or assignable
        /// to it). False when no such view model is open.
        /// </summary>
        public async Task<bool> PopTo(Type viewModelType)
        {
            if (viewModelType == null) throw new ArgumentNullException(nameof(viewModelType));
            while (true)
            {
                IMvxViewModel top;
                lock (gate)
                {
                    var index = stack.FindLastIndex(vm => viewModelType.IsInstanceOfType(vm));
                    if (index < 0) return false;
                    if (index == stack.Count - 1) return true;
                    top = stack[stack.Count - 1];
                }
                if (!await CloseCore(top, false, null).ConfigureAwait(false)) return false;
            }
        }

        /// <summary>Closes the top view model while the predicate holds for it. Returns how many were closed.</summary>
        public async Task<int> CloseWhile(Func<IMvxViewModel, bool> predicate)
        {
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            var count = 0;
            while (Top is { } top && predicate(top))
            {
                if (!await CloseCore(top, false, null).ConfigureAwait(false)) break;
                count++;
            }
            return count;
        }
    }

    public class MvxViewModelExceptionEventArgs : EventArgs
    {
        public MvxViewModelExceptionEventArgs(IMvxViewModel viewModel, Exception exception) { ViewModel = viewModel; Exception = exception; }
        public IMvxViewModel ViewModel { get; }
        public Exception Exception { get; }
    }
}
