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
    public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread() => true;
        public Task RaisePropertyChanged(string whichProperty) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty)); return Task.CompletedTask; }
        public Task RaisePropertyChanged<T>(Expression<Func<T>> property) => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs) { PropertyChanged?.Invoke(this, changedArgs); return Task.CompletedTask; }
        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        { if (EqualityComparer<T>.Default.Equals(storage, value)) return false; storage = value; RaisePropertyChanged(propertyName!); return true; }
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
    public sealed class MvxNotifyTask { public Task Task { get; } = Task.CompletedTask; }
    public class MvxObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public MvxObservableCollection() { } public MvxObservableCollection(IEnumerable<T> items) : base(items) { }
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
    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, MvvmCross.Navigation.IMvxNavigationService navigationService) { Application = application; NavigationService = navigationService; }
        protected IMvxApplication Application { get; }
        protected MvvmCross.Navigation.IMvxNavigationService NavigationService { get; }
        public bool IsStarted { get; private set; }
        public void Start(object? hint = null) { }
        public async Task StartAsync(object? hint = null) { await ApplicationStartup(hint); await NavigateToFirstViewModel(hint); IsStarted = true; }
        protected virtual Task<object?> ApplicationStartup(object? hint = null) => Task.FromResult(hint);
        protected abstract Task NavigateToFirstViewModel(object? hint = null);
    }
    public interface IMvxBundle { IDictionary<string, string> Data { get; } }
    public class MvxBundle : IMvxBundle { public MvxBundle(IDictionary<string, string>? data = null) { Data = data ?? new Dictionary<string, string>(); } public IDictionary<string, string> Data { get; } }
    public abstract class MvxPresentationHint { protected MvxPresentationHint() { } protected MvxPresentationHint(MvxBundle? body) { Body = body; } public MvxBundle? Body { get; } }
}
