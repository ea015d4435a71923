/*
 * Converts a Period to a Duration for the total-unit operations. Years count as 365 days and
 * months as 30 days, because a Period holding years or months has no fixed length.
 */
using NodaTime;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations;

public abstract class TotalCalculationBase : IPeriod2NumberCalculation
{
  protected static Duration ToDurationWithDefaultYearAndMonth(Period val)
  {
    int years = val.Years;
    int months = val.Months;
    PeriodBuilder periodBuilder = val.ToBuilder();
    periodBuilder.Years = 0;
    periodBuilder.Months = 0;
    // Example: 1 year, 2 months and 3 days becomes 3 + 365 + 60 = 428 days.
    periodBuilder.Days = periodBuilder.Days + years * 365;
    periodBuilder.Days = periodBuilder.Days + months * 30;
    return periodBuilder.Build().ToDuration();
  }

  public abstract double? Calculate(IValueWatcher<Period> watcher);
}
