using System;
using System.Collections.Generic;

namespace GardeLor.App.Core.Shared.IoC
{
    /// <summary>
    /// Base for attributes describing one registration: the service type, its implementation,
    /// lifetime, scope and an optional name or key.
    /// </summary>
    public abstract class ServiceContextAttribute : Attribute
    {
        protected ServiceContextAttribute(Type registerFrom, ServiceBehaviour behaviour = ServiceBehaviour.NewInstance,
            ServiceScope scope = ServiceScope.Every)
        {
            RegisterFrom = registerFrom;
            Behaviour = behaviour;
            Scope = scope;
        }

        public ServiceBehaviour Behaviour { get; }

        /// <summary>
        ///     Gets the name of the instance(optional).
        /// </summary>
        public string InstanceName { get; protected init; }

        /// <summary>
        ///     Gets the key of the instance(optional).
        /// </summary>
        public object InstanceKey { get; protected init; }

        /// <summary>
        ///     Gets the type used to resolve an instance of RegisterTo.
        /// </summary>
        public Type RegisterFrom { get; }

        /// <summary>
        ///     Gets or sets the type used as implementation.
        /// </summary>
        public Type RegisterTo { get; set; }

        /// <summary>
        /// Matched by flags against the scope requested when the container is built.
        /// </summary>
        public ServiceScope Scope { get; }

        /// <summary>
        /// Derived attributes can override this to yield several registrations from one attribute.
        /// </summary>
        public virtual IEnumerable<ServiceContextAttribute> GetServiceRegistrations()
        {
            yield return this;
        }
    }
}
