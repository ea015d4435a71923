/*
 * Cuts a piece from the first input's text, taking a one-based start from the second input and a
 * character count from the third; a missing value gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations
{
    [Service(typeof(IStringCalculation), StringCalculation.OperationEnum.SubText)]
    public class SubText : IStringCalculation
    {
        public string? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            var watcherList = watchers.ToList();
            var baseString = (watcherList.FirstOrDefault() as IValueWatcher<string?>)?.Value;

            if (baseString == null) return null;

            var startWatcher = watcherList[1] as IValueWatcher<double?>;

            var start = startWatcher?.Value;

            if (!start.HasValue) return null;

            var amountWatcher = watcherList[2] as IValueWatcher<double?>;

            var amount = amountWatcher?.Value;

            if (!amount.HasValue) return null;

            // Values above int.MaxValue are capped before the cast, which also drops fractions.
            var startInt = start.Value <= int.MaxValue ? (int)start.Value : int.MaxValue;
            var amountInt = amount.Value <= int.MaxValue ? (int)amount.Value : int.MaxValue;

            // Converts the start to zero-based and clamps both numbers into the text, so Substring
            // never runs past either end: for "abcdef", start 2 and count 3 give "bcd", start 0
            // acts like 1, a count of 10 from start 5 gives "ef", and a negative count gives an
            // empty string.
            startInt = Math.Max(0, Math.Min(baseString.Length, startInt - 1));
            amountInt = Math.Max(0, Math.Min(baseString.Length - startInt, amountInt));

            return baseString.Substring(startInt, amountInt);
        }
    }
}
