// Stand-in for the unserved library Autofac.Extras.MvvmCross (AutofacMvxIocProvider: MvvmCross's
// IMvxIoCProvider over an Autofac container), written from its callers (009 IocContainer, 006 MvxApp).
// Autofac 9 containers cannot be changed after Build, so singletons registered later are kept in
// this provider's own table, which is consulted before the container. Components that Autofac
// itself constructs (constructor injection) do not see those late singletons; IoCConstruct does.
#nullable enable annotations
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Autofac;
using MvvmCross.IoC;

namespace Autofac.Extras.MvvmCross
{
    public class AutofacMvxIocProvider : IDisposable, IMvxIoCProvider
    {
        private readonly ILifetimeScope container;
        private readonly ConcurrentDictionary<Type, Lazy<object>> lateSingletons = new();
        private bool disposed;

        public AutofacMvxIocProvider(Autofac.IContainer container)
            : this((ILifetimeScope)container)
        {
        }

        public AutofacMvxIocProvider(ILifetimeScope lifetimeScope)
        {
            container = lifetimeScope ?? throw new ArgumentNullException(nameof(lifetimeScope));
        }

        /// <summary>The wrapped Autofac scope.</summary>
        public ILifetimeScope Container => container;

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (lateSingletons.TryGetValue(type, out var lazy))
                return lazy.Value;
            if (IsSelf(type)) return this;
            return container.Resolve(type);
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
            => type != null && (lateSingletons.ContainsKey(type) || container.IsRegistered(type) || IsSelf(type));

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var value);
            resolved = ok ? (T)value! : null!;
            return ok;
        }

        public bool TryResolve(Type type, out object? resolved)
        {
            resolved = null;
            if (type == null) return false;
            if (lateSingletons.TryGetValue(type, out var lazy))
            {
                resolved = lazy.Value;
                return true;
            }
            if (container.IsRegistered(type))
            {
                resolved = container.Resolve(type);
                return true;
            }
            if (IsSelf(type))
            {
                resolved = this;
                return true;
            }
            return false;
        }

        /// <summary>IMvxIoCProvider (and this class) resolve to this provider unless registered otherwise.</summary>
        private bool IsSelf(Type type)
            => (type == typeof(IMvxIoCProvider) || type == typeof(AutofacMvxIocProvider)) && !container.IsRegistered(type);

        public object IoCConstruct(Type type) => MvxIoCConstruction.Construct(this, type);

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            if (theConstructor == null) throw new ArgumentNullException(nameof(theConstructor));
            RegisterSingleton(typeof(TInterface), () => theConstructor());
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            if (theObject == null) throw new ArgumentNullException(nameof(theObject));
            lateSingletons[typeof(TInterface)] = new Lazy<object>(() => theObject);
        }

        public void RegisterSingleton(Type serviceType, Func<object> theConstructor)
        {
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            if (theConstructor == null) throw new ArgumentNullException(nameof(theConstructor));
            lateSingletons[serviceType] = new Lazy<object>(theConstructor, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>
        /// Forgets the late singletons. The container is owned by whoever built it (009 IocContainer
        /// disposes it right after this), so it is not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            lateSingletons.Clear();
        }
    }
}
