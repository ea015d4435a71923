/*
 * Picks the input period with the smallest GetDefaultSeconds value, skipping null inputs; with no
 * period set the result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations
{
    [Service(typeof(IPeriodCalculation), PeriodCalculation.OperationEnum.Min)]
    public class Min : IPeriodCalculation
    {
        public Period? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            var periods = watchers.GetValues<Period>().OfType<Period>();

            Period? minPeriod = null;

            foreach (var period in periods)
            {
                if (minPeriod == null)
                {
                    minPeriod = period;
                }
                else if (period.GetDefaultSeconds() < minPeriod.GetDefaultSeconds())
                {
                    // The comparison is strict, so when two periods give the same seconds the
                    // earlier one stays.
                    minPeriod = period;
                }
            }

            // The chosen period is returned exactly as given, without Normalize.
            return minPeriod;
        }
    }
}
