/*
 * Adds all non-null input periods starting from Period.Zero; when no period is set the result is
 * null rather than zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations
{
    [Service(typeof(IPeriodCalculation), PeriodCalculation.OperationEnum.Sum)]
    public class Sum : IPeriodCalculation
    {
        public Period? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            var vals = watchers.GetValues<Period>()
                .OfType<Period>()
                .ToList();

            if (vals.Count == 0) return null;

            // Units are added one by one and not normalized, so 40 and 30 minutes sum to 70
            // minutes.
            return vals.Aggregate(Period.Zero, (current, value) => current + value);
        }
    }
}
