using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    /// <summary>
    /// JSON with type "number2string": formats a number watcher's value as text.
    /// </summary>
    [ValueTypeBase.ImplementationAttribute("number2string", typeof(Number2StringCalculationWatcher))]
    public class Number2StringCalculations : ValueType
    {
        public enum OperationEnum
        {
            Text
        }
        public OperationEnum Op { get; set; }

        public ValueTypeBase V { get; set; }

        public override string Type => "number2string";
    }
}
