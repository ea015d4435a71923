/*
 * Averages the non-null input periods by their GetDefaultSeconds values and returns the normalized
 * result, or null when no period is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations
{
    [Service(typeof(IPeriodCalculation), PeriodCalculation.OperationEnum.Avg)]
    public class Avg : IPeriodCalculation
    {
        public Period? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            var vals = watchers.GetValues<Period>()
                .OfType<Period>()
                .ToList();

            if (vals.Count == 0) return null;

            // Math.Round sends halves to the even neighbour, so an average of 10.5 becomes 10 and
            // 11.5 becomes 12 before the period is rebuilt from whole seconds.
            var seconds = (long)Math.Round(vals.Average(p => p.GetDefaultSeconds()));
            return Period.FromSeconds(seconds).Normalize();
        }
    }
}
