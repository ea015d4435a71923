/*
 * Definition node for a calculation that yields a Period. It is registered under the type key
 * "periodcalc", with PeriodCalculationWatcher as its evaluator. Op selects the operation, and V
 * holds the operand expressions in order.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute("periodcalc", typeof(PeriodCalculationWatcher))]
    public class PeriodCalculation : ValueType
    {
        public enum OperationEnum
        {
            Add_Period,
            Mul_Period,
            Sub_Period,
            Sum,
            Min,
            Max,
            Avg,
        }

        public PeriodCalculation.OperationEnum Op { get; set; }
        public IList<ValueTypeBase> V { get; set; }

        public override string Type => "periodcalc";
    }
}
