/*
 * Definition of a time calculation: an operation and its operand list. Type "timecalc" matches the
 * attribute key that links it to LocalTimeCalculationWatcher.
 */
using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations
{
    [ValueType.Implementation("timecalc", typeof(LocalTimeCalculationWatcher))]
    public class LocalTimeCalculation : ValueType
    {
        public OperationEnum Op { get; set; } = default!;

        public IList<ValueTypeBase> V { get; set; } = default!;

        public override string Type => "timecalc";

        public enum OperationEnum
        {
            Sub_Date
        }
    }
}
