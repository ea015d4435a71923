/*
 * Presents the container's keyed registrations of TValue as a read-only dictionary. Keys come from
 * scanning the component registry, and each value is resolved from the context whenever it is
 * read. Nothing is cached, so every indexer call, enumeration or pass over Values resolves again
 * and may yield new instances, depending on each registration's lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autofac;
using Autofac.Core;

namespace GardeLor.App.Core.Shared.IoC
{
    /// <summary>
    ///     DependencyDictionary is a wrapper of a keyed registration
    /// </summary>
    /// <typeparam name="TKey">key of the dictionary</typeparam>
    /// <typeparam name="TValue">value of the dictionary</typeparam>
    /// <seealso cref="IReadOnlyDictionary{TKey, TValue}" />
    [Service(typeof(IReadOnlyDictionary<,>), ServiceBehaviour.NewInstance)]
    public class DependencyDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
    {
        private readonly IComponentContext context;

        public DependencyDictionary(IComponentContext context)
        {
            this.context = context ?? throw new System.ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Resolves the keyed service directly; an unregistered key makes Autofac throw instead of
        /// raising KeyNotFoundException.
        /// </summary>
        public TValue this[TKey key] => (TValue) context.ResolveService(GetService(key));

        public bool ContainsKey(TKey key)
        {
            return context.IsRegisteredWithKey<TValue>(key);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Same lookup as the indexer, but a missing registration returns false and leaves value at
        /// default.
        /// </summary>
        public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value)
        {
            if (context.TryResolveService(GetService(key), out var instance))
            {
                value = (TValue) instance;
                return true;
            }

            value = default;
            return false;
        }


        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return GetServices()
                .Select(service => new KeyValuePair<TKey, TValue>((TKey) service.ServiceKey,
                    (TValue) context.ResolveService(GetService((TKey) service.ServiceKey))))
                .GetEnumerator();
        }

        public IEnumerable<TKey> Keys => GetServices().Select(ks => ks.ServiceKey).Cast<TKey>();

        public IEnumerable<TValue> Values => GetServices()
            .Select(ks => (TValue) context.ResolveService(GetService((TKey) ks.ServiceKey)));


        /// <summary>
        /// Counts matching keyed services without resolving any; a key registered twice counts
        /// twice.
        /// </summary>
        public int Count => GetServices().Count();

        private static KeyedService GetService(TKey key)
        {
            return new KeyedService(key, typeof(TValue));
        }

        private IEnumerable<KeyedService> GetServices()
        {
            // Only keys whose runtime type is exactly TKey match, so a key of a derived type is
            // left out of Keys, Values, Count and enumeration.
            return context.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<KeyedService>()
                .Where(ks => ks.ServiceKey.GetType() == typeof(TKey) && ks.ServiceType == typeof(TValue));
        }
    }
}
