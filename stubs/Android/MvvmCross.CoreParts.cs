// Compile-only stand-in for the parts of MvvmCross core that only 010 calls and that the shared stand-in
// stubs/MvvmCross does not declare: MvvmCross.Core (MvxSetup), MvvmCross.Binding (target bindings, binding
// sets, combiners), MvvmCross.Converters, MvvmCross.Views, MvvmCross.Localization, MvxSingleton,
// MvxViewModelRequest, the Color plugin and the Android location watchers of the Location plugin.
// Declarations only; nothing runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.IoC;
using MvvmCross.ViewModels;

namespace MvvmCross.Base
{
    public interface IMvxDataConsumer { object DataContext { get; set; } }

    public abstract class MvxSingleton : IDisposable
    {
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool isDisposing) { }
    }

    public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
    {
        /// <summary>
        /// Nothing in this stub ever sets Instance, so it stays null, whereas in MvvmCross the
        /// singleton's constructor sets it and throws if one already exists.
        /// </summary>
        public static TInterface Instance { get; private set; }
    }

    public static class MvxDisposableExtensions
    {
        public static void DisposeIfDisposable(this object thing) { (thing as IDisposable)?.Dispose(); }
    }
}

namespace MvvmCross.IoC
{
    public static class MvxIoCProviderCallbackExtensions
    {
        /// <summary>Runs the action once TInterface is registered (MvvmCross's IMvxIoCProvider.CallbackWhenRegistered).</summary>
        public static void CallbackWhenRegistered<TInterface>(this IMvxIoCProvider provider, Action<TInterface> action) where TInterface : class { }
    }
}

namespace MvvmCross.ViewModels
{
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest() { }
        public MvxViewModelRequest(Type viewModelType) { ViewModelType = viewModelType; }
        public Type ViewModelType { get; set; }
        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType) => new MvxViewModelRequest(viewModelType);
    }

    public interface IMvxNameMapping { string Map(string inputName); }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class MvxViewForAttribute : Attribute
    {
        public MvxViewForAttribute(Type viewModel) { ViewModel = viewModel; }
        public Type ViewModel { get; set; }
    }
}

namespace MvvmCross.Exceptions
{
    public static class MvxExceptionExtensions
    {
        public static string ToLongString(this Exception exception) => exception?.ToString() ?? string.Empty;
    }
}

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        protected virtual IMvxIoCProvider InitializeIoC() => throw new NotSupportedException();
        protected virtual void RegisterDefaultSetupDependencies(IMvxIoCProvider iocProvider) { }
        protected virtual IMvxApplication CreateApp() => throw new NotSupportedException();
        protected virtual IMvxNameMapping CreateViewToViewModelNaming() => throw new NotSupportedException();
        public virtual IEnumerable<Assembly> GetViewModelAssemblies() => Array.Empty<Assembly>();
        public virtual IEnumerable<Assembly> GetViewAssemblies() => Array.Empty<Assembly>();
        protected virtual void InitializeLastChance() { }
        public virtual void InitializePrimary() { }
        public virtual void InitializeSecondary() { }
    }
}

namespace MvvmCross.Views
{
    public interface IMvxView : MvvmCross.Base.IMvxDataConsumer
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxViewsContainer
    {
        Type GetViewType(Type viewModelType);
        void Add(Type viewModelType, Type viewType);
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => MvvmCross.Binding.Bindings.SourceSteps.MvxBindingConstant.UnsetValue;
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => MvvmCross.Binding.Bindings.SourceSteps.MvxBindingConstant.UnsetValue;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert((TFrom)value, targetType, parameter, culture);
        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => ConvertBack((TTo)value, targetType, parameter, culture);
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object> { }
}

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }
}

namespace MvvmCross.Plugin.Color
{
    public abstract class MvxColorValueConverter : MvvmCross.Converters.MvxValueConverter { }

    public abstract class MvxColorValueConverter<T> : MvxColorValueConverter
    {
        protected abstract System.Drawing.Color Convert(T value, object parameter, CultureInfo culture);
    }
}

namespace MvvmCross.Plugin.Location
{
    public abstract class MvxLocationWatcher
    {
        /// <summary>
        /// Start throws, Stop does nothing and Started is always false here, whereas the plugin
        /// starts position updates and reports each fix through the success callback.
        /// </summary>
        public void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error) => throw new NotSupportedException();
        public void Stop() { }
        public bool Started => false;
    }

}

namespace MvvmCross.Plugin.Location.Fused
{
    public class MvxAndroidFusedLocationWatcher : MvvmCross.Plugin.Location.MvxLocationWatcher { }
}

namespace MvvmCross.Plugin.Location.Platforms.Android
{
    public class MvxAndroidLocationWatcher : MvvmCross.Plugin.Location.MvxLocationWatcher { }
}

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }

    public static class MvxBindingLog
    {
        /// <summary>
        /// All four methods discard their message here, whereas MvvmCross writes it to the binding
        /// log.
        /// </summary>
        public static void Trace(string message, params object[] args) { }
        public static void Info(string message, params object[] args) { }
        public static void Warning(string message, params object[] args) { }
        public static void Error(string message, params object[] args) { }
    }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items) { var n = 0; if (items != null) foreach (var _ in items) n++; return n; }
        public static object ElementAt(this IEnumerable items, int position) { var i = 0; foreach (var item in items) { if (i++ == position) return item; } throw new ArgumentOutOfRangeException(nameof(position)); }
        public static int GetPosition(this IEnumerable items, object item) { var i = 0; foreach (var x in items) { if (Equals(x, item)) return i; i++; } return -1; }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext : MvvmCross.Base.IMvxDataConsumer
    {
        event EventHandler DataContextChanged;
        void DelayBind(Action action);
        void ClearAllBindings();
        void RegisterBinding(object target, IDisposable binding);
    }

    public interface IMvxBindingContextOwner { IMvxBindingContext BindingContext { get; set; } }

    public class MvxBindingContext : IMvxBindingContext
    {
        public MvxBindingContext() { }
        public MvxBindingContext(object dataContext) { DataContext = dataContext; }
        public object DataContext { get; set; }
        /// <summary>
        /// The event accessors discard their handlers, and DelayBind never runs its action here,
        /// whereas MvvmCross runs it once a DataContext is set.
        /// </summary>
        public event EventHandler DataContextChanged { add { } remove { } }
        public virtual void DelayBind(Action action) { }
        public virtual void ClearAllBindings() { }
        public virtual void RegisterBinding(object target, IDisposable binding) { }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner) where TOwner : class, IMvxBindingContextOwner => new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);
        /// <summary>
        /// Both extensions do nothing here, so a delayed binding action never runs and no bindings
        /// are cleared.
        /// </summary>
        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) { }
        public static void ClearAllBindings(this IMvxBindingContextOwner owner) { }
    }

    public class MvxFluentBindingDescriptionSet<TOwner, TSource> : IDisposable where TOwner : class, IMvxBindingContextOwner
    {
        public MvxFluentBindingDescriptionSet(TOwner bindingContextOwner) { }
        /// <summary>
        /// Bind and the fluent calls below only return a description object and record nothing, and
        /// Apply does nothing, so no binding is ever created, whereas in MvvmCross Apply creates
        /// every described binding.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class => new MvxFluentBindingDescription<TTarget, TSource>();
        public void Apply() { }
        public void Dispose() { }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName) => this;
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath) => this;
        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath) => this;
        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) => this;
        public MvxFluentBindingDescription<TTarget, TSource> ByCombining(string combinerName, params Expression<Func<TSource, object>>[] properties) => this;
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null) => this;
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(MvvmCross.Converters.IMvxValueConverter converter, object converterParameter = null) => this;
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => this;
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => this;
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => this;
        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode) => this;
    }
}

namespace MvvmCross.Binding.Bindings
{
    public abstract class MvxBinding : IDisposable
    {
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool isDisposing) { }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) { Value = value; }
        public object Value { get; }
    }

    public abstract class MvxTargetBinding : MvvmCross.Binding.Bindings.MvxBinding, IMvxTargetBinding
    {
        protected MvxTargetBinding(object target) { Target = target; }
        protected object Target { get; }
        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public abstract void SetValue(object value);
        public virtual void SubscribeToEvents() { }
        /// <summary>
        /// FireValueChanged does nothing and the ValueChanged accessors discard their handlers
        /// here, so changes on the view never reach the source, whereas MvvmCross raises
        /// ValueChanged with the new value.
        /// </summary>
        protected virtual void FireValueChanged(object newValue) { }
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged { add { } remove { } }
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target) : base(target) { }
        protected new TTarget Target => base.Target as TTarget;
        public override Type TargetType => typeof(TValue);
        public override void SetValue(object value) => SetValue((TValue)value);
        protected abstract void SetValue(TValue value);
        protected void FireValueChanged(TValue newValue) => base.FireValueChanged(newValue);
    }

    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target) : base(target) { }
        public override void SetValue(object value) => SetValueImpl(Target, value);
        protected abstract void SetValueImpl(object target, object value);
    }

    public abstract class MvxConvertingTargetBinding<TTarget, TValue> : MvxTargetBinding<TTarget, TValue> where TTarget : class
    {
        protected MvxConvertingTargetBinding(TTarget target) : base(target) { }
        protected override void SetValue(TValue value) => SetValueImpl(Target, value);
        protected abstract void SetValueImpl(TTarget target, TValue value);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxPluginTargetBindingFactory { }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        /// <summary>
        /// The property name and creator are ignored here, so this factory never creates a binding,
        /// whereas MvvmCross calls the creator for targets of type TTarget.
        /// </summary>
        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator) { }
    }
}

namespace MvvmCross.Binding.Bindings.SourceSteps
{
    public interface IMvxSourceStep : IDisposable
    {
        object GetValue();
        void SetValue(object value);
        Type SourceType { get; }
        object DataContext { get; set; }
    }

    public static class MvxBindingConstant
    {
        public static readonly object DoNothing = new object();
        public static readonly object UnsetValue = new object();
    }
}

namespace MvvmCross.Binding.Combiners
{
    public interface IMvxValueCombiner
    {
        bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value);
        void SetValue(IEnumerable<IMvxSourceStep> steps, object value);
        Type SourceType(IEnumerable<IMvxSourceStep> steps);
    }

    public interface IMvxValueCombinerRegistry
    {
        void AddOrOverwrite(string name, IMvxValueCombiner combiner);
    }

    public abstract class MvxValueCombiner : IMvxValueCombiner
    {
        public virtual bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value) { value = MvxBindingConstant.DoNothing; return true; }
        public virtual void SetValue(IEnumerable<IMvxSourceStep> steps, object value) { }
        public virtual Type SourceType(IEnumerable<IMvxSourceStep> steps) => typeof(object);
    }
}
