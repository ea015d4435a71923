/*
 * A constant boolean in a logic formula, registered as "bool" with BoolValueWatcher; the implicit
 * conversion lets plain bool literals serve as formula values.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute("bool", typeof(BoolValueWatcher))]
    public class BoolValue : ValueType
    {
        public bool Value { get; set; }

        public static implicit operator BoolValue(bool val) => new BoolValue { Value = val };

        public override string Type => "bool";
    }
}
