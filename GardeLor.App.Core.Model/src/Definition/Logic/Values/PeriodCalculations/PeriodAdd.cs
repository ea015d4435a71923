/*
 * Adds the first two input periods, returning null if either is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations
{
    [Service(typeof(IPeriodCalculation), PeriodCalculation.OperationEnum.Add_Period)]
    public class PeriodAdd : IPeriodCalculation
    {
        public Period? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            // At least two inputs are expected; any beyond the second are ignored.
            var vals = watchers.GetValues<Period>().ToList();
            Period? a = vals[0];
            Period? b = vals[1];

            if (a == null || b == null) return null;

            // NodaTime adds unit by unit and no Normalize follows, so 50 plus 20 minutes stays 70
            // minutes.
            return a + b;
        }
    }
}
