using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations
{
    /// <summary>
    /// Value type "offsetdatetimecalc": applies Op to the values in V and yields a Period.
    /// </summary>
    [ValueType.Implementation("offsetdatetimecalc", typeof(OffsetDateTimeCalculationWatcher))]
    public class OffsetDateTimeCalculation : ValueType
    {
        public OperationEnum Op { get; set; } = default!;

        public IList<ValueTypeBase> V { get; set; } = default!;

        public override string Type => "offsetdatetimecalc";

        public enum OperationEnum
        {
            Sub_Date
        }
    }
}
