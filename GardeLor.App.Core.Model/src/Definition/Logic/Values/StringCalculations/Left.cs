/*
 * Strategy for the Left operation of StringCalculation. It returns the first n characters of the
 * first watcher's text, where n is the number from the second watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations
{
    [Service(
        typeof(IStringCalculation), StringCalculation.OperationEnum.Left,
        ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class Left : IStringCalculation
    {
        public string Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null)
                throw new ArgumentNullException(nameof(watchers));
            var watcherList = watchers.ToList();
            string text = GetText(watcherList);
            if (text == null)
                return null;
            // A null text, or a missing or null count, gives null rather than a string.
            int? length = GetLength(watcherList, text.Length);
            if (!length.HasValue)
                return null;
            // GetLength keeps the count within [0, text.Length], so Substring never gets an
            // out-of-range length.
            return text.Substring(0, length.Value);
        }

        private static int? GetLength(IEnumerable<IValueWatcher> watchers, int textLength)
        {
            var dbl = (watchers.Skip(1).FirstOrDefault() as IValueWatcher<double?>)?.Value;

            if (!dbl.HasValue)
                return null;
            // Values above int.MaxValue are capped before the cast, and the cast truncates
            // fractions. The result is then clamped to [0, textLength]. Example: "hello" with 2.9
            // gives 2, so the result is "he"; with -1 it gives 0, so the result is ""; with 99 it
            // gives 5.
            var i = (int) Math.Min(dbl.Value, int.MaxValue);
            return Math.Max(0, Math.Min(textLength, i));
        }

        private static string GetText(IEnumerable<IValueWatcher> watchers)
        {
            return (watchers.FirstOrDefault() as IValueWatcher<string>)?.Value;
        }
    }
}
