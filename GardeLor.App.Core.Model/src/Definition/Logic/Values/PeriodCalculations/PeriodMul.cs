/*
 * Scales a period by a number: it needs exactly two inputs, a period watcher then a double
 * watcher, and returns null for any other count, a wrong watcher type or a missing value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations
{
    [Service(typeof(IPeriodCalculation), PeriodCalculation.OperationEnum.Mul_Period)]
    public class PeriodMul : IPeriodCalculation
    {
        public Period? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            var list = watchers.ToList();

            if (list.Count != 2) return null;

            var periodValue = (list[0] as IValueWatcher<Period?>)?.Value;

            var factor = (list[1] as IValueWatcher<double?>)?.Value;

            if (periodValue == null || factor == null) return null;

            // The product is cut toward zero to whole seconds, then normalized; if
            // GetDefaultSeconds gives 10, a factor of 0.25 yields 2.5, which becomes 2 seconds.
            var seconds = periodValue.GetDefaultSeconds() * factor;
            return Period.FromSeconds((long)seconds.Value).Normalize();
        }
    }
}
