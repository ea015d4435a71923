/*
 * Definition node holding a literal string, registered as "string" and evaluated by
 * StringValueWatcher.
 */
using System;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute("string", typeof(StringValueWatcher))]
    public class StringValue : ValueType
    {
        public string Value { get; set; }

        public override string Type => "string";

        /// <summary>
        /// Lets a non-null string literal stand wherever a StringValue is expected. Null throws
        /// instead of producing a node whose Value is null.
        /// </summary>
        public static implicit operator StringValue(string val)
        {
            if (val == null)
                throw new ArgumentNullException(nameof(val));
            return new StringValue()
            {
                Value = val
            };
        }
    }
}
