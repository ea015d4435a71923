/*
 * Declares the DependsOn attribute, which links properties, parameterless void methods and command
 * properties to a dependency name, and propagates a change of that name. RaiseDependencies takes a
 * view model and a name. In this order, it raises PropertyChanged for each dependent property,
 * invokes each dependent method, then calls RaiseCanExecuteChanged on each dependent command. The
 * reflection scan behind each of the three steps runs once per runtime type. Its result is cached
 * in a static dictionary with its own lock, mapping each dependency name to the members that carry
 * a matching attribute.
 */
namespace GardeLor.App.Core.Runtime.Attributes.DependsOn
{
    using System;
    using MvvmCross.ViewModels;
    using MvvmCross.Commands;
    using GardeLor.App.Core.Shared;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// AllowMultiple lets one member depend on several names; each attribute lists the member under
    /// its own Name, so attributes "A" and "B" make it react to a change of either.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class DependsOnAttribute : Attribute
    {
        private static readonly object propDepLock = new object();
        private static readonly object methodDepLock = new object();
        private static readonly object commandDependenciesLock = new object();

        /// <summary>
        /// The per-type caches are never cleared. A command property marked DependsOn lands both
        /// here, because this scan covers all public properties, and in CommandDependencies, so it
        /// gets PropertyChanged as well as RaiseCanExecuteChanged.
        /// </summary>
        private static readonly IDictionary<Type, IDictionary<string, List<PropertyInfo>>> PropertyDependencies = new
            Dictionary<Type, IDictionary<string, List<PropertyInfo>>>();

        private static readonly IDictionary<Type, IDictionary<string, List<PropertyInfo>>> CommandDependencies = new
            Dictionary<Type, IDictionary<string, List<PropertyInfo>>>();

        private static readonly IDictionary<Type, IDictionary<string, List<MethodInfo>>> MethodDependencies = new
            Dictionary<Type, IDictionary<string, List<MethodInfo>>>();

        /// <summary>
        /// Only null is rejected; an empty name is accepted.
        /// </summary>
        public DependsOnAttribute(string name)
        {
            if (name is null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Example: a property Total marked [DependsOn("Items")] gets PropertyChanged("Total") from
        /// RaiseDependencies(vm, "Items"). The lookup uses the runtime type, so a derived view
        /// model gets its own cache entry. RaiseDependencies itself does not go on to look up
        /// members that depend on "Total".
        /// </summary>
        public static void RaiseDependencies(IMvxNotifyPropertyChanged viewModel, string dependencyName)
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (dependencyName is null)
            {
                throw new ArgumentNullException(nameof(dependencyName));
            }

            foreach (var info in GetDependentProperties(viewModel.GetType(), dependencyName))
            {
                viewModel.RaisePropertyChanged(info.Name);
            }

            foreach (var methodInfo in GetDependentMethods(viewModel.GetType(), dependencyName))
            {
                // Passing no arguments matches the parameterless filter in GetDependentMethods; an
                // exception thrown by the method reaches the caller wrapped in
                // TargetInvocationException.
                methodInfo.Invoke(viewModel, null);
            }

            foreach (var cmd in GetDependentCommands(viewModel.GetType(), dependencyName))
            {
                // A command property whose value is null, or is not an IMvxCommand, is skipped.
                if (cmd.GetValue(viewModel) is IMvxCommand command)
                {
                    command.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Get the dependency dictionary for the given member infos.</summary>
        /// <returns> Returns a dictionary consisting of the dependency names as keys, and infos depending on that dependencies as values.</returns>
        private static IDictionary<string, List<TMemberInfo>> CreateDependencyDictionary<TMemberInfo>(
            IEnumerable<TMemberInfo> memberInfos) where TMemberInfo : MemberInfo
        {
            var dependencyDictionary = new Dictionary<string, List<TMemberInfo>>();
            foreach (var memberInfo in memberInfos)
            {
                // Attributes are requested with inherit set to true, so those found through
                // inheritance are indexed as well.
                foreach (DependsOnAttribute dependsOnAttribute in memberInfo.GetCustomAttributes<DependsOnAttribute>(true))
                {
                    dependencyDictionary.AddOrUpdate(dependsOnAttribute.Name, memberInfo);
                }
            }

            return dependencyDictionary;
        }

        private static IList<PropertyInfo> GetDependentCommands(Type type, string dependencyName)
        {
            lock (commandDependenciesLock)
            {
                if (!CommandDependencies.TryGetValue(type, out var dependenciesByName))
                {
                    // Only properties whose declared type is assignable to IMvxCommand are
                    // indexed; FlattenHierarchy adds public static properties of base types.
                    var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                    var commandProperties = type.GetProperties(flags).Where(p => typeof(IMvxCommand).IsAssignableFrom(p.PropertyType));
                    dependenciesByName = CreateDependencyDictionary(commandProperties);
                    CommandDependencies.Add(type, dependenciesByName);
                }

                dependenciesByName.TryGetValue(dependencyName, out var propInfoList);
                // The cached list itself is returned, so callers must not change it; an unknown
                // name gets a fresh empty list.
                return propInfoList ?? new List<PropertyInfo>();
            }
        }

        private static IList<MethodInfo> GetDependentMethods(Type type, string dependencyName)
        {
            lock (methodDepLock)
            {
                if (!MethodDependencies.TryGetValue(type, out var methodList))
                {
                    // Unlike the two property scans, this one includes NonPublic, so a private
                    // parameterless void method can be marked as dependent.
                    var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static |
                                BindingFlags.NonPublic |
                                BindingFlags.FlattenHierarchy;
                    // A void return and zero parameters are required so that Invoke(viewModel,
                    // null) in RaiseDependencies can call every indexed method.
                    var methods = type.GetMethods(flags).Where(m => m.ReturnType == typeof(void))
                        .Where(m => m.GetParameters().Length == 0);
                    methodList = CreateDependencyDictionary(methods);
                    MethodDependencies.Add(type, methodList);
                }

                methodList.TryGetValue(dependencyName, out var methodInfoList);
                return methodInfoList ?? new List<MethodInfo>();
            }
        }

        private static IList<PropertyInfo> GetDependentProperties(Type type, string dependencyName)
        {
            lock (propDepLock)
            {
                if (!PropertyDependencies.TryGetValue(type, out var propList))
                {
                    var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                    // There is no type filter, so every public property carrying a DependsOn
                    // attribute is indexed, commands included.
                    propList = CreateDependencyDictionary(type.GetProperties(flags));
                    PropertyDependencies.Add(type, propList);
                }

                propList.TryGetValue(dependencyName, out var propInfoList);

                return propInfoList ?? new List<PropertyInfo>();
            }
        }
    }
}
