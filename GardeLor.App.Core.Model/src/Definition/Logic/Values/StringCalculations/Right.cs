/*
 * Returns the last N characters of the first input's text, with N read as a double from the second
 * input; a missing text or count gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations
{
    [Service(typeof(IStringCalculation), StringCalculation.OperationEnum.Right)]
    public class Right : IStringCalculation
    {
        public string? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            var watcherList = watchers.ToList();

            var baseString = GetText(watcherList);

            if (baseString == null) return null;

            var numStart = GetStartIndex(watcherList, baseString.Length);

            if (!numStart.HasValue) return null;

            return baseString.Substring(numStart.Value);
        }

        private static int? GetStartIndex(IEnumerable<IValueWatcher> watchers, int textLength)
        {
            var length = ((watchers.Skip(1).FirstOrDefault() as IValueWatcher<double?>)?.Value);

            if (!length.HasValue) return null;

            // Counts above int.MaxValue are capped before the cast, and the cast drops any
            // fraction, so 2.7 counts as 2.
            var lengthValue = (int)Math.Min(length.Value, int.MaxValue);

            // The start index is clamped to 0..length: for "abcdef" a count of 2 starts at 4
            // giving "ef", 10 starts at 0 giving the whole text, and -3 starts at 6 giving an
            // empty string.
            return Math.Min(textLength, Math.Max(0, textLength - lengthValue));
        }

        private static string? GetText(IEnumerable<IValueWatcher> watchers)
            => (watchers.FirstOrDefault() as IValueWatcher<string?>)?.Value;
    }
}
