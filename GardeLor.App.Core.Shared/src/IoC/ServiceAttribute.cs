using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace GardeLor.App.Core.Shared.IoC
{
    /// <summary>
    ///     Each class marked with the ServiceAttribute can be initialized and injected as parameter in an other class on Demand.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ServiceAttribute : ServiceContextAttribute
    {
        /// <summary>
        ///     Initializes a new instance of ServiceAttribute
        /// </summary>
        /// <param name="registerFrom">The type used to resolve an instance of RegisterTo</param>
        /// <param name="behaviour">The behaviour of service.</param>
        /// <param name="scope">The scope.</param>
        /// <exception cref="ArgumentNullException">registerFrom</exception>
        public ServiceAttribute(Type registerFrom, ServiceBehaviour behaviour = ServiceBehaviour.NewInstance,
            ServiceScope scope = ServiceScope.Every) : base(registerFrom, behaviour, scope)
        {
            // Reached only after the base constructor has already stored the null.
            if (registerFrom == null)
            {
                throw new ArgumentNullException(nameof(registerFrom));
            }
        }

        /// <summary>
        ///     Initializes a new instance of ServiceAttribute
        /// </summary>
        /// <param name="registerFrom">The type used to resolve an instance of RegisterTo</param>
        /// <param name="instanceName">Name of the instance.</param>
        /// <param name="behaviour">The behaviour of service.</param>
        /// <param name="scope">The scope.</param>
        /// <exception cref="ArgumentNullException">registerFrom</exception>
        public ServiceAttribute(Type registerFrom, string instanceName, ServiceBehaviour behaviour = ServiceBehaviour.NewInstance, ServiceScope scope = ServiceScope.Every) : base(registerFrom, behaviour, scope)
        {
            if (registerFrom == null)
            {
                throw new ArgumentNullException(nameof(registerFrom));
            }

            // A null name is allowed and yields a keyed or plain registration instead.
            InstanceName = instanceName;
        }

        /// <summary>
        ///     Initializes a new instance of ServiceAttribute
        /// </summary>
        /// <param name="registerFrom">The type used to resolve an instance of RegisterTo</param>
        /// <param name="instanceKey">The key of the instance.</param>
        /// <param name="behaviour">The behaviour of service.</param>
        /// <param name="scope">The scope.</param>
        /// <exception cref="ArgumentNullException">registerFrom or instanceKey</exception>
        public ServiceAttribute(Type registerFrom, object instanceKey, ServiceBehaviour behaviour = ServiceBehaviour.NewInstance, ServiceScope scope = ServiceScope.Every) : base(registerFrom, behaviour, scope)
        {
            if (registerFrom == null)
            {
                throw new ArgumentNullException(nameof(registerFrom));
            }

            // A null key is rejected here, unlike a null name, because a keyed registration needs
            // a key.
            if (instanceKey == null)
            {
                throw new ArgumentNullException(nameof(instanceKey));
            }

            InstanceKey = instanceKey;
        }

        public static IEnumerable<ServiceContextAttribute> GetTypes(IEnumerable<Assembly> assemblies, ServiceScope scope)
        {
            if (assemblies == null)
            {
                throw new ArgumentNullException(nameof(assemblies));
            }

            return EnumerateTypes(assemblies, scope);
        }

        private static IEnumerable<ServiceContextAttribute> EnumerateTypes(IEnumerable<Assembly> assemblies, ServiceScope scope)
        {
            foreach (var assembly in assemblies)
            {
                foreach (var reflectedType in GetAllServiceTypes(assembly))
                {
                    foreach (var attribute in reflectedType.Attributes.Where(x => x.Scope.HasFlag(scope)))
                    {
                        // The attribute instance is overwritten with its decorated class, so the
                        // same type must not be reflected twice at once for different targets.
                        attribute.RegisterTo = reflectedType.RegisterTo;
                        yield return attribute;
                    }
                }
            }
        }

        private static IEnumerable<ReflectedType> GetAllServiceTypes(Assembly assembly)
        {
            try
            {
                // Only public classes are scanned; interfaces, structs and non-public types are
                // never registered.
                return assembly.ExportedTypes
                    .Where(type =>type.GetTypeInfo().IsClass)
                    .Select(ReflectedType.Create)
                    .Where(x => x.Attributes.Any()).ToList();
            }
            catch (ReflectionTypeLoadException)
            {
                return Enumerable.Empty<ReflectedType>();
            }
        }

        protected string GetDebugMessage(string message)
        {
            // A null name gives a message beginning with ": ".
            return InstanceName + ": " + message;
        }

        #region Nested type: ReflectedType

        private class ReflectedType
        {
            private ReflectedType(IEnumerable<ServiceAttribute> attributes, Type registerTo)
            {
                Attributes = attributes;
                RegisterTo = registerTo;
            }

            public IEnumerable<ServiceAttribute> Attributes { get; }

            public Type RegisterTo { get; }

            public static ReflectedType Create(Type type)
            {
                // Inherited is false on the attribute, so the true flag here has no effect and
                // subclasses must carry their own attributes.
                var attributes = type.GetTypeInfo().GetCustomAttributes(typeof(ServiceAttribute), true)
                    .OfType<ServiceAttribute>();
                return new ReflectedType(attributes, type);
            }
        }
        #endregion

        [Conditional("DEBUG")]
        protected void EnsureTypeImplements<TInterface>(Type type)
        {
        }
    }
}
