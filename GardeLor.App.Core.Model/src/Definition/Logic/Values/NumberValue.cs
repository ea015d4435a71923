/*
 * A constant number in a logic formula, registered as "number" with NumberValueWatcher; implicit
 * conversions let double and int literals be used directly, with an int widened to double.
 */
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute("number", typeof(NumberValueWatcher))]
    public class NumberValue : ValueType
    {
        public double Value { get; set; }

        public static implicit operator NumberValue(double val) => new NumberValue { Value = val };
        public static implicit operator NumberValue(int val) => new NumberValue { Value = val };

        public override string Type => "number";
    }
}
