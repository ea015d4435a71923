/*
 * Definition node for a calculation that yields a string, registered as "stringcalc" and evaluated
 * by StringCalculationWatcher. Op selects Concat, Join, Right, Left, SubText or Replace, and V
 * lists the operands in the order that operation reads them.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute("stringcalc", typeof(StringCalculationWatcher))]
    public class StringCalculation : ValueType
    {
        public enum OperationEnum
        {
            Concat,
            Join,
            Right,
            Left,
            SubText,
            Replace
        }

        public StringCalculation.OperationEnum Op { get; set; }
        public IList<ValueTypeBase> V { get; set; }

        public override string Type => "stringcalc";
    }
}
