/*
 * Returns only the seconds part of the normalized period, not its total. Example: 90 seconds
 * normalizes to 1 minute 30 seconds, giving 30.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations;

[Service(typeof(IPeriod2NumberCalculation), Period2NumberCalculation.OperationEnum.Seconds, ServiceBehaviour.NewInstance)]
public class Seconds : IPeriod2NumberCalculation
{
  public double? Calculate(IValueWatcher<NodaTime.Period> watcher)
  {
    long? seconds = watcher.Value?.Normalize().Seconds;
    return seconds;
  }
}
