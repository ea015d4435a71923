/*
 * Builds an Autofac container from the Service attributes found in a set of assemblies, wraps it
 * in an MvvmCross IoC provider, and keeps one instance reachable through the static Current
 * property. The constructor builds at once. Assigning ModifyContainerAfterInitialization disposes
 * the provider and container and builds both again with the hook applied. Each attribute registers
 * in three steps: plain or open-generic type, then named, keyed or typed exposure, then lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Builder;
using Autofac.Extras.MvvmCross;

namespace GardeLor.App.Core.Shared.IoC
{
    public sealed class IocContainer : IDisposable
    {
        private static IocContainer currentContainer;
        private readonly ServiceScope scope;
        private readonly IEnumerable<Assembly> assemblies;
        /// <summary>
        /// Volatile so that threads reading Container see the instance from the latest rebuild.
        /// </summary>
        private volatile ILifetimeScope container;

        public IocContainer(ServiceScope scope, IEnumerable<Assembly> assemblies)
        {
            if (assemblies == null)
                throw new ArgumentNullException(nameof(assemblies));

            this.scope = scope;
            this.assemblies = assemblies;
            container = InitializeBy();
        }

        /// <summary>
        /// Wraps an existing scope without scanning any assemblies. IoCProvider stays null until a
        /// rebuild, and that rebuild would register only what the hook adds, because the assembly
        /// list is empty.
        /// </summary>
        internal IocContainer(ILifetimeScope container)
        {
            scope = ServiceScope.Every;
            assemblies = Enumerable.Empty<Assembly>();
            this.container = container;
        }

        public static IocContainer Current
        {
            get
            {
                // Reading before any assignment throws ArgumentException, so Current must be set
                // once the container is built.
                if (currentContainer == null)
                    throw new ArgumentException("Ioc Container Constructor must be set. Call Register on concrete Implementation first");

                return currentContainer;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                currentContainer = value;
            }
        }

        internal static void ResetContainer()
        {
            currentContainer = null;
        }

        public ILifetimeScope Container => container;

        public AutofacMvxIocProvider? IoCProvider { get; set; }

        private Action<ContainerBuilder> modifyContainerAfterInitialization;

        /// <summary>
        /// The constructor has built the container already, so setting the hook releases it and
        /// builds it again with the hook.
        /// </summary>
        internal Action<ContainerBuilder> ModifyContainerAfterInitialization
        {
            private get => modifyContainerAfterInitialization;
            set
            {
                modifyContainerAfterInitialization = value;
                // Instances resolved from the old container are disposed with it, so holders of
                // Container or IoCProvider must fetch them again.
                Dispose(true);
                container = InitializeBy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            IoCProvider?.Dispose();
            container.Dispose();
        }

        private static void RegisterService(ContainerBuilder builder, ServiceContextAttribute serviceAttribute)
        {
            foreach (var serviceRegistration in serviceAttribute.GetServiceRegistrations())
            {
                var registration = RegisterTo(builder, serviceRegistration);
                registration = RegisterFor(serviceRegistration, registration);
                SetBehavior(serviceRegistration, registration);
            }
        }

        private static IRegistrationBuilder<object, ReflectionActivatorData, object> RegisterTo(ContainerBuilder builder,
            ServiceContextAttribute serviceRegistration)
        {
            // The check is on the service type RegisterFrom. An open generic service such as
            // IReadOnlyDictionary<,> registers its implementation with RegisterGeneric; every
            // other service registers as a concrete type.
            return serviceRegistration.RegisterFrom.GetTypeInfo().IsGenericTypeDefinition
                ? builder.RegisterGeneric(serviceRegistration.RegisterTo)
                : builder.RegisterType(serviceRegistration.RegisterTo);
        }

        private static IRegistrationBuilder<object, TActivationData, TStyle> RegisterFor<TActivationData, TStyle>(
            ServiceContextAttribute serviceRegistration,
            IRegistrationBuilder<object, TActivationData, TStyle> registration)
        {
            // A name takes precedence over a key, and a key over the plain type; an attribute with
            // neither is resolvable only as RegisterFrom.
            return serviceRegistration.InstanceName != null ?
                registration.Named(serviceRegistration.InstanceName, serviceRegistration.RegisterFrom) :
                serviceRegistration.InstanceKey != null ?
                    registration.Keyed(serviceRegistration.InstanceKey, serviceRegistration.RegisterFrom) :
                    registration.As(serviceRegistration.RegisterFrom);
        }

        private static void SetBehavior<TActivationData, TStyle>(ServiceContextAttribute serviceRegistration,
            IRegistrationBuilder<object, TActivationData, TStyle> registration)
        {
            // The lifetime is applied to the builder in place, so no return value is kept. An
            // undefined ServiceBehaviour aborts registration with ArgumentOutOfRangeException.
            switch (serviceRegistration.Behaviour)
            {
                case ServiceBehaviour.NewInstance:
                    registration.InstancePerDependency();
                    break;
                case ServiceBehaviour.Singleton:
                    registration.SingleInstance();
                    break;
                case ServiceBehaviour.InstancePerLifetimeScope:
                    registration.InstancePerLifetimeScope();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IContainer InitializeBy()
        {
            var builder =
                CreateContainerBuilderAndRegisterService(assemblies, scope);
            // The hook runs after the attribute registrations, so anything it registers for the
            // same service overrides them, since Autofac resolves the last registration by
            // default. During the public constructor the hook field is still null, so it has no
            // effect there.
            ModifyContainerAfterInitialization?.Invoke(builder);
            var container = builder.Build(ContainerBuildOptions.None);
            var ioCProvider = new AutofacMvxIocProvider(container);
            // Registers the provider as a singleton through itself, so it can be resolved like any
            // other service.
            ioCProvider.RegisterSingleton(ioCProvider);
            IoCProvider = ioCProvider;
            return container;
        }

        internal static ContainerBuilder CreateContainerBuilderAndRegisterService(
            IEnumerable<Assembly> assemblies,
            ServiceScope scope = ServiceScope.Runtime)
        {
            var builder = new ContainerBuilder();
            // Only attributes whose Scope includes the requested flags are returned, and
            // assemblies whose types fail to load contribute nothing.
            foreach (var serviceAttribute in ServiceAttribute.GetTypes(assemblies, scope))
            {
                RegisterService(builder, serviceAttribute);
            }

            return builder;
        }
    }
}
