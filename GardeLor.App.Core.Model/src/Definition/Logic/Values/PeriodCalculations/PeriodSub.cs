/*
 * Subtracts the second input period from the first and normalizes the difference; a missing
 * operand gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations
{
    [Service(typeof(IPeriodCalculation), PeriodCalculation.OperationEnum.Sub_Period)]
    public class PeriodSub : IPeriodCalculation
    {
        public Period? Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null) throw new ArgumentNullException(nameof(watchers));

            // At least two inputs are needed; further ones are ignored.
            var vals = watchers.GetValues<Period>().ToList();
            Period? a = vals[0];
            Period? b = vals[1];

            if (a == null || b == null) return null;

            // Normalize evens out mixed signs and units, so 1 hour minus 30 minutes comes back as
            // 30 minutes.
            return (a - b).Normalize();
        }
    }
}
