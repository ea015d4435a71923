/*
 * Turns the watched period into its day count as a double, after Normalize folds weeks into days,
 * so 1 week 2 days gives 9.
 */
using System;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations
{
    [Service(typeof(IPeriod2NumberCalculation), Period2NumberCalculation.OperationEnum.Days)]
    public class Days : IPeriod2NumberCalculation
    {
        public double? Calculate(IValueWatcher<NodaTime.Period?> watcher)
        {
            if (watcher == null) throw new ArgumentNullException(nameof(watcher));

            int? days = watcher.Value?.Normalize().Days;

            // No period gives null rather than 0.
            if (!days.HasValue) return null;

            return (double)days;
        }
    }
}
