using System.Collections.Generic;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    /// <summary>
    /// JSON with type "numbercalc": Op applies to the values produced by the V list.
    /// </summary>
    [ValueTypeBase.ImplementationAttribute("numbercalc", typeof(NumberCalculationWatcher))]
    public class NumberCalculation : ValueType
    {
        public enum OperationEnum
        {
            /// <summary>
            /// Sum of all (list) parameter
            /// </summary>
            Sum,
            /// <summary>
            /// sum of two params
            /// </summary>
            Add,
            /// <summary>
            /// min of the params
            /// </summary>
            Min,
            /// <summary>
            /// the biggest params
            /// </summary>
            Max,
            /// <summary>
            /// the avg of all params
            /// </summary>
            Avg,
            /// <summary>
            /// mul of all params
            /// </summary>
            Mul,
            /// <summary>
            /// prod of all params
            /// </summary>
            Prod,
            /// <summary>
            /// substract param2 from param1
            /// </summary>
            Sub,
            /// <summary>
            /// divide param1 by param2
            /// </summary>
            Div,
            /// <summary>
            /// round the value of the params
            /// </summary>
            Round,
            /// <summary>
            /// round down the values of all params
            /// </summary>
            RoundDown,
            /// <summary>
            /// round up the values of all params
            /// </summary>
            RoundUp,
            /// <summary>
            /// round a value to a multiple (param1) of param2 
            /// 10, 20
            /// </summary>
            MRound,
            /// <summary>
            /// round down a value to a multiple of param1 with param2 (param2 is a factor)
            /// -9, 20
            /// </summary>
            MRoundDown,
            /// <summary>
            /// round up a value to a multiple of param1 with param2 (param2 is a factor)
            /// -9, 20
            /// </summary>
            MRoundUp
        }

        /// <summary>
        /// The watcher throws if no calculation is registered for this Op.
        /// </summary>
        public OperationEnum Op { get; set; }

        public IList<ValueTypeBase> V { get; set; }

        public override string Type => "numbercalc";
    }
}
