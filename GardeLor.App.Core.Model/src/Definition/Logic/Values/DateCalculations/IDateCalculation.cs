/*
 * Computes a NodaTime Period from a sequence of value watchers.
 */
using System.Collections.Generic;
using NodaTime;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations
{
    public interface IDateCalculation
    {
        Period Calculate(IEnumerable<IValueWatcher> watchers);
    }
}
