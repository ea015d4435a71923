/*
 * Derives a NodaTime Period from the values of several watchers.
 */
using System.Collections.Generic;
using NodaTime;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations
{
    public interface IPeriodCalculation
    {
        Period Calculate(IEnumerable<IValueWatcher> watchers);
    }
}
