/*
 * Builds Json.NET contracts that, when the resolver is created with true, stop writing any
 * property whose member carries HideFromBackendAttribute, inherited attributes included; created
 * with false, it behaves like the default resolver.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GardeLor.App.Core.Shared.Json
{
    public class AttributeFilteringContractResolver : DefaultContractResolver
    {
        private readonly bool ignorePropertiesUnknownForBackend;

        public AttributeFilteringContractResolver(bool ignorePropertiesUnknownForBackend)
        {
            this.ignorePropertiesUnknownForBackend = ignorePropertiesUnknownForBackend;
        }

        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var jsonProperty = base.CreateProperty(member, memberSerialization);

            if (this.ignorePropertiesUnknownForBackend && jsonProperty.AttributeProvider != null && jsonProperty.AttributeProvider.GetAttributes(typeof(HideFromBackendAttribute), true).Any())
            {
                // Only the writing of the property is suppressed; reading it back during
                // deserialization still uses the default contract.
                jsonProperty.ShouldSerialize = _ => false;
            }

            return jsonProperty;
        }
    }
}
