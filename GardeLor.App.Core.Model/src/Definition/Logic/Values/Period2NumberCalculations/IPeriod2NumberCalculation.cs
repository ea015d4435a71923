/*
 * Turns the Period held by one watcher into a nullable number.
 */
using NodaTime;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations
{
    public interface IPeriod2NumberCalculation
    {
        double? Calculate(IValueWatcher<Period> watcher);
    }
}
