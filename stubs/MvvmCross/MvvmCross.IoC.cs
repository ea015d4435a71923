// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.IoC
{
    /// <summary>
    /// The container seen by MvvmCross code. The members past the first three are what the
    /// navigation service and MvxNotifyPropertyChanged need (resolve by type, probe, construct).
    /// </summary>
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        object Resolve(Type type);
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object? resolved);
        /// <summary>Creates a new instance of a concrete type, its constructor arguments resolved from this provider.</summary>
        object IoCConstruct(Type type);
        T IoCConstruct<T>() where T : class;
        void RegisterSingleton(Type serviceType, Func<object> theConstructor);
    }
}

namespace MvvmCross.IoC
{
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Reflection construction used by IoCConstruct: the public constructor with the most
    /// parameters that the provider can all supply (optional ones may be left at their default).
    /// </summary>
    public static class MvxIoCConstruction
    {
        public static object Construct(IMvxIoCProvider provider, Type type)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsInterface)
                throw new MvvmCross.Exceptions.MvxException($"Cannot construct {type.FullName}: it is abstract or an interface");

            var failures = new List<string>();
            foreach (var ctor in type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                                     .OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var args = new object?[parameters.Length];
                var ok = true;
                for (var i = 0; i < parameters.Length; i++)
                {
                    var p = parameters[i];
                    if (provider.TryResolve(p.ParameterType, out var value))
                    {
                        args[i] = value;
                    }
                    else if (p.HasDefaultValue)
                    {
                        args[i] = p.DefaultValue;
                    }
                    else
                    {
                        failures.Add($"{ctor}: no {p.ParameterType.FullName} for '{p.Name}'");
                        ok = false;
                        break;
                    }
                }

                if (ok)
                {
                    try
                    {
                        return ctor.Invoke(args);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }

            throw new MvvmCross.Exceptions.MvxException(
                $"Cannot construct {type.FullName}: " + (failures.Count == 0 ? "no public constructor" : string.Join("; ", failures)));
        }
    }
}
