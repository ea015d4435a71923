/*
 * Base class for concrete definition nodes. Each subclass supplies a Type key, which
 * GetInstanceKey also returns, and JSON goes through ValueTypeBaseJsonConverter.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [JsonConverter(typeof(ValueTypeBase.ValueTypeBaseJsonConverter))]
    public abstract class ValueType : ValueTypeBase
    {
        public override string GetInstanceKey() => this.Type;

        public abstract string Type { get; }
    }
}
