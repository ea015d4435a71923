/*
 * Computes the Period from one date or time value back to another: each helper takes a typed
 * minuend and a subtrahend wrapped in AnyDateTime. It checks the subtrahend's runtime type,
 * converts it to the minuend's kind and calls Period.Between(subtrahend, minuend), so a later
 * minuend gives a positive period. Pairs it cannot convert yield null. Subclasses supply Calculate
 * over a set of watchers.
 */
using System.Collections.Generic;
using NodaTime;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations;

public abstract class DateSubBase : IDateCalculation
{
  protected static Period? SubtractFromDate(
    LocalDate minuend,
    AnyDateTime subtrahend,
    PeriodUnits units)
  {
    // Only year, month, week and day units are kept from the requested units, because dates carry
    // no time of day; 2024-03-10 minus 2024-03-01 gives 9 days.
    return subtrahend.ValueType == typeof (LocalDate) ? Period.Between((LocalDate) subtrahend.Value, minuend, units & PeriodUnits.YearMonthDay) : null;
  }

  protected static Period? SubtractFromTime(
    LocalTime minuend,
    AnyDateTime subtrahend,
    PeriodUnits units)
  {
    // Only time units are kept; 10:30 minus 08:00 gives 2 hours 30 minutes.
    return subtrahend.ValueType == typeof (LocalTime) ? Period.Between((LocalTime) subtrahend.Value, minuend, units & PeriodUnits.AllTimeUnits) : null;
  }

  protected static Period? SubtractFromLocalDateTime(
    LocalDateTime minuend,
    AnyDateTime subtrahend,
    PeriodUnits units)
  {
    // An OffsetDateTime subtrahend is reduced to its local part, so its offset is ignored.
    if (subtrahend.ValueType == typeof (OffsetDateTime))
      return Period.Between(((OffsetDateTime) subtrahend.Value).LocalDateTime, minuend, units);
    if (subtrahend.ValueType == typeof (LocalDateTime))
      return Period.Between((LocalDateTime) subtrahend.Value, minuend, units);
    if (subtrahend.ValueType == typeof (LocalDate))
      return Period.Between(((LocalDate) subtrahend.Value).AtMidnight(), minuend, units);
    // A bare time is placed on the minuend's own date, so only the time of day differs.
    return subtrahend.ValueType == typeof (LocalTime) ? Period.Between(((LocalTime) subtrahend.Value).On(minuend.Date), minuend, units) : null;
  }

  protected static Period? SubtractFromOffsetDateTime(
    OffsetDateTime minuend,
    AnyDateTime subtrahend,
    PeriodUnits units)
  {
    // Local parts are subtracted first and the offset difference is then removed, so the result
    // matches the instants. Example: 12:00+02:00 minus 10:00+00:00 gives a local 2 hours, less a
    // 2-hour correction, which is 0.
    if (subtrahend.ValueType == typeof (OffsetDateTime))
    {
      (LocalDateTime minuendLocal, Offset minuendOffset) = minuend;
      (LocalDateTime subtrahendLocal, Offset subtrahendOffset) = (OffsetDateTime) subtrahend.Value;
      Offset offset = minuendOffset - subtrahendOffset;
      Period period = Period.Between(subtrahendLocal, minuendLocal, units);
      Period offsetCorrection = Period.FromMilliseconds(offset.Milliseconds).Normalize();
      // Period subtraction works unit by unit, so 1 day less a 2-hour correction stays 1 day and
      // -2 hours.
      return period - offsetCorrection;
    }
    // Local-only subtrahends are compared with the minuend's local part, and the minuend's offset
    // is dropped.
    if (subtrahend.ValueType == typeof (LocalDateTime))
      return Period.Between((LocalDateTime) subtrahend.Value, minuend.LocalDateTime, units);
    if (subtrahend.ValueType == typeof (LocalDate))
      return Period.Between(((LocalDate) subtrahend.Value).AtMidnight(), minuend.LocalDateTime, units);
    return subtrahend.ValueType == typeof (LocalTime) ? Period.Between(((LocalTime) subtrahend.Value).On(minuend.Date), minuend.LocalDateTime, units) : null;
  }

  public abstract Period Calculate(IEnumerable<IValueWatcher> watchers);
}
