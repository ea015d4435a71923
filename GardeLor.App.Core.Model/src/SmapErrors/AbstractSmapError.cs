/*
 * Base for typed errors. Its converter attribute picks the concrete subclass from the serialized
 * type value on read.
 */
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Json;

namespace GardeLor.App.Core.Model.SmapErrors
{
    [JsonConverter(typeof(SmapErrorConverter))]
    public abstract class AbstractSmapError
    {
        public abstract string Type { get; }
    }
}
