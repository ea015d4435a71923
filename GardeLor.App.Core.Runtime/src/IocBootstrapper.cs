/*
 * Builds the app's IoC container by gathering the core assemblies, appending any assemblies from
 * the caller, and installing a new Runtime-scoped container as the process-wide
 * IocContainer.Current.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime
{
    public static class IocBootstrapper
    {
        /// <summary>
        /// Yields lazily, so ServiceInitializer.GetAssemblies runs only when the container
        /// enumerates the sequence; core assemblies come before the caller's.
        /// </summary>
        internal static IEnumerable<Assembly> GetAssemblies()
        {
            yield return typeof(IocBootstrapper).GetTypeInfo().Assembly;
            yield return typeof(RuntimeInstance).GetTypeInfo().Assembly;
            yield return typeof(VersionInfo).GetTypeInfo().Assembly;
            yield return typeof(IRuntimeInitializer).GetTypeInfo().Assembly;
            yield return typeof(ServiceInitializer).GetTypeInfo().Assembly;

            foreach (var assembly in ServiceInitializer.GetAssemblies())
            {
                yield return assembly;
            }
        }

        /// <summary>
        /// An empty argument is allowed and registers only the core assemblies; anything resolved
        /// from IocContainer.Current before this call used the previous container.
        /// </summary>
        public static void InitializeIoC(params Assembly[] assemblies)
        {
            if (assemblies == null)
            {
                throw new ArgumentNullException(nameof(assemblies));
            }

            var coreAssemblies = GetAssemblies();
            var enumerable = System.Linq.Enumerable.Concat(coreAssemblies, assemblies);
            // The app runs on the runtime path, so services registered for Runtime (or Every) are taken.
            IocContainer.Current = new IocContainer(ServiceScope.Runtime, enumerable);
        }
    }
}
