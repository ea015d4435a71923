/*
 * Returns the whole period in fractional days, or null if unset. Example: 1 day 12 hours gives
 * 1.5.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations;

[Service(typeof(IPeriod2NumberCalculation), Period2NumberCalculation.OperationEnum.TotalDays, ServiceBehaviour.NewInstance)]
public class TotalDays : TotalCalculationBase
{
  public override double? Calculate(IValueWatcher<NodaTime.Period> watcher)
  {
    if (watcher.Value == null)
      return null;
    return ToDurationWithDefaultYearAndMonth(watcher.Value).TotalDays;
  }
}
