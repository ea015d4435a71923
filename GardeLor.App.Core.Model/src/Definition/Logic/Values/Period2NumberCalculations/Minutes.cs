/*
 * Returns the minutes component of the normalized watched period as a double, or null when no
 * period is set.
 */
using System;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations
{
    [Service(typeof(IPeriod2NumberCalculation), Period2NumberCalculation.OperationEnum.Minutes)]
    public class Minutes : IPeriod2NumberCalculation
    {
        public double? Calculate(IValueWatcher<NodaTime.Period?> watcher)
        {
            if (watcher == null) throw new ArgumentNullException(nameof(watcher));

            // After Normalize, 90 minutes reads as 1 hour 30 minutes, so this yields 30; whole
            // hours are not counted.
            long? minutes = watcher.Value?.Normalize().Minutes;

            if (!minutes.HasValue) return null;

            return (double)minutes;
        }
    }
}
