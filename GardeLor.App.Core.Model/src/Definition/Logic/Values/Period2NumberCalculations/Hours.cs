/*
 * Returns the hours component of the watched period as a double, or null when no period is set.
 */
using System;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations
{
    [Service(typeof(IPeriod2NumberCalculation), Period2NumberCalculation.OperationEnum.Hours)]
    public class Hours : IPeriod2NumberCalculation
    {
        public double? Calculate(IValueWatcher<NodaTime.Period?> watcher)
        {
            if (watcher == null) throw new ArgumentNullException(nameof(watcher));

            // Normalize carries whole minutes into hours, so 90 minutes yields 1 here, not 1.5;
            // the remaining 30 stay in Minutes.
            long? hours = watcher.Value?.Normalize().Hours;

            if (!hours.HasValue) return null;

            return (double)hours;
        }
    }
}
