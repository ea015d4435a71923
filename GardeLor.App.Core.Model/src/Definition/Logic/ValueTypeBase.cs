using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic
{
    /// <summary>
    /// Base type definition for all values and its containing information
    /// </summary>
    [JsonConverter(typeof(ValueTypeBaseJsonConverter))]
    public abstract class ValueTypeBase
    {
        /// <summary>
        /// Returns the InstanceKey for the ValueWatcher of this Entity
        /// </summary>
        /// <returns></returns>
        public abstract string GetInstanceKey();
        
        /// <summary>
        /// json deserializer to build current object from json
        /// </summary>
        protected class ValueTypeBaseJsonConverter : TypeStringConverter<ValueTypeBase>
        {
            /// <summary>
            /// Checks keys in a fixed order: compareType is looked up as "ct_{name}", type by its
            /// plain name, and op as "op_{name}". The first key that is present and not blank wins.
            /// If none is present it throws.
            /// </summary>
            protected override ValueTypeBase Create(JObject jObject)
            {
                // this is realy bad, but a fast solution 
                var compareType = jObject.GetValueIgnoreCase<string>("compareType");
                if (!string.IsNullOrWhiteSpace(compareType))
                {
                    return IocContainer.Current.Container.ResolveNamed<ValueTypeBase>($"ct_{compareType}");
                }

                var type = jObject.GetValueIgnoreCase<string>("type");
                if (!string.IsNullOrWhiteSpace(type))
                {
                    return IocContainer.Current.Container.ResolveNamed<ValueTypeBase>(type);
                }

                var operation = jObject.GetValueIgnoreCase<string>("op");
                if (!string.IsNullOrWhiteSpace(operation))
                {
                    return IocContainer.Current.Container.ResolveNamed<ValueTypeBase>($"op_{operation}");
                }
                throw new InvalidOperationException($"ioc resolveing failed for: {jObject}");
            }
        }

        //sets the implementation link fo the current value type
        // needed for determining the watcher
        // each unique value type has to have own IValueWatcher
        public class ImplementationAttribute : ServiceAttribute
        {
            private readonly Type valueWatcher;

            public ImplementationAttribute(string internalName, Type valueWatcher)
                : base(typeof(ValueTypeBase), internalName)
            {
                this.valueWatcher = valueWatcher;
            }

            public override IEnumerable<ServiceContextAttribute> GetServiceRegistrations()
            {
                // add the attribute itself informations
                foreach (var serviceContextAttribute in base.GetServiceRegistrations())
                {
                    yield return serviceContextAttribute;
                }

                if (valueWatcher.GetTypeInfo().IsGenericTypeDefinition)
                {
                    yield return new ServiceAttribute(typeof(IValueWatcher<>), InstanceName, scope: Scope)
                    {
                        RegisterTo = valueWatcher
                    };
                }
                else
                {
                    yield return new ServiceAttribute(typeof(IValueWatcher), InstanceName, scope: Scope)
                    {
                        RegisterTo = valueWatcher
                    };
                }
            }
        }
    }//public abstract class ValueTypeBase
}//namespace GardeLor.App.Core.Model.Definition.Logic
