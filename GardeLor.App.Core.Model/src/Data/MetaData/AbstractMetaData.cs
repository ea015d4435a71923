using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace GardeLor.App.Core.Model.Data.MetaData
{
    /// <summary>
    /// Opt-in means only members marked JsonProperty or JsonExtensionData are serialized, so
    /// derived classes must mark every key.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class AbstractMetaData
    {
        /// <summary>
        /// Stores any other JSON properties we did not explicitly handle.
        /// </summary>
        [JsonExtensionData]
        protected internal IDictionary<string, JToken> dictionary;

        /// <summary>
        /// False when the dictionary is null or empty.
        /// </summary>
        public bool HasUnknownProperties => dictionary?.Any() ?? false;
    }
}
