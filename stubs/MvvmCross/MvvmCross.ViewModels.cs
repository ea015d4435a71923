// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Imitates the MvvmCross view-model layer: property-change notification, view-model bases with
    /// lifecycle hooks, a task watcher, an observable collection, interactions, bundles,
    /// presentation hints and an app start. Changes flow through SetProperty or the
    /// RaisePropertyChanged/RaisePropertyChanging overloads, which first ask the interceptor
    /// resolved from Mvx.IoCProvider whether to raise. Lifecycle methods are empty virtual hooks,
    /// and Init, ReloadState and SaveState forward to protected bundle methods. MvxAppStart guards
    /// StartAsync with an interlocked flag that is cleared again if startup or the first navigation
    /// throws, so a failed start can be retried.
    /// </summary>
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        Task RaisePropertyChanged(string whichProperty);
        bool ShouldAlwaysRaiseInpcOnUserInterfaceThread();
    }
    public enum MvxInpcInterceptionResult { NotIntercepted, RaisePropertyChanged, DoNotRaisePropertyChanged, RaisePropertyChanging, DoNotRaisePropertyChanging }
    public interface IMvxInpcInterceptor
    {
        MvxInpcInterceptionResult Intercept(IMvxNotifyPropertyChanged sender, PropertyChangedEventArgs args);
        MvxInpcInterceptionResult Intercept(IMvxNotifyPropertyChanged sender, PropertyChangingEventArgs args);
    }
    /// <summary>
    /// INotifyPropertyChanged base. Every change notification first goes through the
    /// IMvxInpcInterceptor registered in Mvx.IoCProvider, if any (006 DependsOnInpcInterceptor);
    /// DoNotRaisePropertyChanged / DoNotRaisePropertyChanging suppress the event. Events are raised
    /// inline on the calling thread (this host has no UI thread).
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public event PropertyChangingEventHandler? PropertyChanging;
        /// <summary>
        /// This stub always returns true but raises inline. In MvvmCross the value can be set, and
        /// when it is true the change is marshalled to the UI thread.
        /// </summary>
        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread() => true;
        public Task RaisePropertyChanged(string whichProperty) => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        public Task RaisePropertyChanged<T>(Expression<Func<T>> property) => RaisePropertyChanged(MvxPropertyNames.Of(property));
        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            if (changedArgs == null) throw new ArgumentNullException(nameof(changedArgs));
            if (InterceptRaisePropertyChanged(changedArgs) == MvxInpcInterceptionResult.DoNotRaisePropertyChanged)
                return Task.CompletedTask;
            PropertyChanged?.Invoke(this, changedArgs);
            return Task.CompletedTask;
        }
        /// <summary>Raises PropertyChanged with an empty name, meaning "all properties".</summary>
        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        public void RaisePropertyChanging(string whichProperty) => RaisePropertyChanging(new PropertyChangingEventArgs(whichProperty));
        public virtual void RaisePropertyChanging(PropertyChangingEventArgs changingArgs)
        {
            if (changingArgs == null) throw new ArgumentNullException(nameof(changingArgs));
            if (InterceptRaisePropertyChanging(changingArgs) == MvxInpcInterceptionResult.DoNotRaisePropertyChanging)
                return;
            PropertyChanging?.Invoke(this, changingArgs);
        }
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            RaisePropertyChanging(propertyName!);
            storage = value;
            RaisePropertyChanged(propertyName!);
            return true;
        }
        protected MvxInpcInterceptionResult InterceptRaisePropertyChanged(PropertyChangedEventArgs changedArgs)
            => TryGetInterceptor(out var interceptor) ? interceptor.Intercept(this, changedArgs) : MvxInpcInterceptionResult.NotIntercepted;
        protected MvxInpcInterceptionResult InterceptRaisePropertyChanging(PropertyChangingEventArgs changingArgs)
            => TryGetInterceptor(out var interceptor) ? interceptor.Intercept(this, changingArgs) : MvxInpcInterceptionResult.NotIntercepted;
        private static bool TryGetInterceptor(out IMvxInpcInterceptor interceptor)
        {
            interceptor = null!;
            var provider = MvvmCross.Mvx.IoCProvider;
            if (provider == null) return false;
            try { return provider.TryResolve(out interceptor) && interceptor != null; }
            catch (ObjectDisposedException) { return false; } // container already disposed (end of a test or of the app)
        }
    }
    /// <summary>Member name of a property expression such as () => Foo or () => x.Foo.</summary>
    public static class MvxPropertyNames
    {
        public static string Of<T>(Expression<Func<T>> property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            Expression body = property.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                body = unary.Operand;
            if (body is MemberExpression member) return member.Member.Name;
            throw new ArgumentException("Expression must be a property or field access: " + property, nameof(property));
        }
    }
    public interface IMvxViewModel : IMvxNotifyPropertyChanged
    {
        void ViewCreated(); void ViewAppearing(); void ViewAppeared(); void ViewDisappearing(); void ViewDisappeared(); void ViewDestroy(bool viewFinishing = true);
        void Init(IMvxBundle parameters); void ReloadState(IMvxBundle state); void Start(); void SaveState(IMvxBundle state);
        void Prepare(); Task Initialize();
    }
    public interface IMvxViewModel<TParameter> : IMvxViewModel { void Prepare(TParameter parameter); }
    public interface IMvxViewModelResult<TResult> : IMvxViewModel { TaskCompletionSource<object?>? CloseCompletionSource { get; set; } }
    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { } public virtual void ViewAppearing() { } public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { } public virtual void ViewDisappeared() { } public virtual void ViewDestroy(bool viewFinishing = true) { }
        public void Init(IMvxBundle parameters) => InitFromBundle(parameters);
        public void ReloadState(IMvxBundle state) => ReloadFromBundle(state);
        public void SaveState(IMvxBundle state) => SaveStateToBundle(state);
        public virtual void Start() { } public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        protected virtual void InitFromBundle(IMvxBundle parameters) { }
        protected virtual void ReloadFromBundle(IMvxBundle state) { }
        protected virtual void SaveStateToBundle(IMvxBundle bundle) { }
        public MvxNotifyTask? InitializeTask { get; set; }
    }
    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter> { public abstract void Prepare(TParameter parameter); }
    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    { public TaskCompletionSource<object?>? CloseCompletionSource { get; set; } }
    /// <summary>
    /// Watches a task (the view model's Initialize). Task is the task itself; TaskCompleted never
    /// faults. A failure is passed to the onException callback given to Create, if any.
    /// </summary>
    public sealed class MvxNotifyTask
    {
        public MvxNotifyTask() : this(Task.CompletedTask) { }
        public MvxNotifyTask(Task task, Action<Exception>? onException = null)
        {
            Task = task ?? throw new ArgumentNullException(nameof(task));
            TaskCompleted = WatchAsync(task, onException);
        }
        public static MvxNotifyTask Create(Func<Task> taskFactory, Action<Exception>? onException = null)
        {
            Task task;
            try { task = taskFactory() ?? Task.CompletedTask; }
            catch (Exception e) { task = Task.FromException(e); }
            return new MvxNotifyTask(task, onException);
        }
        public Task Task { get; }
        public Task TaskCompleted { get; }
        public bool IsCompleted => Task.IsCompleted;
        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;
        public bool IsFaulted => Task.IsFaulted;
        public bool IsCanceled => Task.IsCanceled;
        public Exception? Exception => Task.Exception?.InnerException ?? Task.Exception;
        private static async Task WatchAsync(Task task, Action<Exception>? onException)
        {
            try { await task.ConfigureAwait(false); }
            catch (Exception e) { onException?.Invoke(e); }
        }
    }
    public class MvxObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public MvxObservableCollection() { } public MvxObservableCollection(IEnumerable<T> items) : base(items) { }
        /// <summary>
        /// Here each added item raises its own CollectionChanged event after Clear's reset.
        /// MvvmCross suppresses these and raises a single notification for the whole batch.
        /// </summary>
        public virtual void ReplaceWith(IEnumerable<T> items) { Clear(); foreach (var i in items) Add(i); }
        public virtual void AddRange(IEnumerable<T> items) { foreach (var i in items) Add(i); }
    }
    public interface IMvxInteraction { event EventHandler Requested; }
    public interface IMvxInteraction<T> { event EventHandler<MvvmCross.Base.MvxValueEventArgs<T>> Requested; }
    public class MvxInteraction : IMvxInteraction { public event EventHandler? Requested; public void Raise() => Requested?.Invoke(this, EventArgs.Empty); }
    public class MvxInteraction<T> : IMvxInteraction<T> { public event EventHandler<MvvmCross.Base.MvxValueEventArgs<T>>? Requested; public void Raise(T request) => Requested?.Invoke(this, new MvvmCross.Base.MvxValueEventArgs<T>(request)); }
    public interface IMvxApplication { void Initialize(); }
    public abstract class MvxApplication : IMvxApplication { public virtual void Initialize() { } }
    public interface IMvxAppStart { void Start(object? hint = null); Task StartAsync(object? hint = null); bool IsStarted { get; } }
    /// <summary>
    /// Start/StartAsync run ApplicationStartup, then NavigateToFirstViewModel (with the hint that
    /// ApplicationStartup returned). Only the first call does anything until ResetStart.
    /// </summary>
    public abstract class MvxAppStart : IMvxAppStart
    {
        private int startHasCommenced;
        protected MvxAppStart(IMvxApplication application, MvvmCross.Navigation.IMvxNavigationService navigationService) { Application = application; NavigationService = navigationService; }
        protected IMvxApplication Application { get; }
        protected MvvmCross.Navigation.IMvxNavigationService NavigationService { get; }
        public bool IsStarted => Volatile.Read(ref startHasCommenced) != 0;
        public void Start(object? hint = null) => StartAsync(hint).GetAwaiter().GetResult();
        public async Task StartAsync(object? hint = null)
        {
            if (Interlocked.CompareExchange(ref startHasCommenced, 1, 0) == 1) return;
            try
            {
                var applicationHint = await ApplicationStartup(hint).ConfigureAwait(false);
                await NavigateToFirstViewModel(applicationHint).ConfigureAwait(false);
            }
            catch
            {
                Interlocked.Exchange(ref startHasCommenced, 0);
                throw;
            }
        }
        public virtual void ResetStart() => Interlocked.Exchange(ref startHasCommenced, 0);
        protected virtual Task<object?> ApplicationStartup(object? hint = null) => Task.FromResult(hint);
        protected abstract Task NavigateToFirstViewModel(object? hint = null);
    }
    public interface IMvxBundle { IDictionary<string, string> Data { get; } }
    public class MvxBundle : IMvxBundle { public MvxBundle(IDictionary<string, string>? data = null) { Data = data ?? new Dictionary<string, string>(); } public IDictionary<string, string> Data { get; } }
    public abstract class MvxPresentationHint { protected MvxPresentationHint() { } protected MvxPresentationHint(MvxBundle? body) { Body = body; } public MvxBundle? Body { get; } }
}
