/*
 * Returns the whole period in fractional seconds, or null if unset. Example: 2 minutes 500
 * milliseconds gives 120.5.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations;

[Service(typeof(IPeriod2NumberCalculation), Period2NumberCalculation.OperationEnum.TotalSeconds, ServiceBehaviour.NewInstance)]
public class TotalSeconds : TotalCalculationBase
{
  public override double? Calculate(IValueWatcher<NodaTime.Period> watcher)
  {
    if (watcher.Value == null)
      return null;
    return ToDurationWithDefaultYearAndMonth(watcher.Value).TotalSeconds;
  }
}
