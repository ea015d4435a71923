/*
 * Definition node for a string-to-number calculation, keyed "string2number". Op picks Length or
 * TextPos, and V is the text expression. Params holds the search text for TextPos and an optional
 * one-based start position.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute("string2number", typeof(String2NumberCalculationWatcher))]
    public class String2NumberCalculation : ValueType
    {
        public enum OperationEnum
        {
            Length,
            TextPos
        }

        public OperationEnum Op { get; set; }
        public ValueTypeBase V { get; set; }
        public ValueTypeBase[] Params { get; set; }

        public override string Type => "string2number";
    }
}
