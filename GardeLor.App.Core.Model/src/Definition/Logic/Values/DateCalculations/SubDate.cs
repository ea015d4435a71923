/*
 * Computes a NodaTime Period between two date/time operands. It passes them to a DateSubBase
 * helper chosen by the runtime type of the first operand. The class is registered as the Sub_Date
 * calculation for the local date, local time, local date-time and offset date-time calculation
 * kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations
{
    [Service(typeof(IDateCalculation), LocalDateCalculation.OperationEnum.Sub_Date)]
    [Service(typeof(IDateCalculation), LocalTimeCalculation.OperationEnum.Sub_Date)]
    [Service(typeof(IDateCalculation), LocalDateTimeCalculation.OperationEnum.Sub_Date)]
    [Service(typeof(IDateCalculation), OffsetDateTimeCalculation.OperationEnum.Sub_Date)]
    public class SubDate : DateSubBase
    {
        public override NodaTime.Period Calculate(IEnumerable<IValueWatcher> watchers)
        {
            if (watchers == null)
            {
                throw new ArgumentNullException(nameof(watchers));
            }

            // Only the first two values are used, and any extra values are ignored. Fewer than two
            // makes the list indexer throw ArgumentOutOfRangeException.
            var values = watchers.GetValues<AnyDateTime>().ToList();
            var one = values[0];
            var two = values[1];

            // A missing operand on either side gives a null Period rather than an exception.
            if (one == null || two == null)
            {
                return null;
            }

            if (one.ValueType == typeof(NodaTime.LocalDateTime))
            {
                // Every branch passes the same units, Days plus HourMinuteSecond, so the requested
                // units do not depend on the operand type.
                return SubtractFromLocalDateTime((NodaTime.LocalDateTime)one.Value, two, NodaTime.PeriodUnits.Days | NodaTime.PeriodUnits.HourMinuteSecond);
            }
            if (one.ValueType == typeof(NodaTime.OffsetDateTime))
            {
                return SubtractFromOffsetDateTime((NodaTime.OffsetDateTime)one.Value, two, NodaTime.PeriodUnits.Days | NodaTime.PeriodUnits.HourMinuteSecond);
            }
            if (one.ValueType == typeof(NodaTime.LocalDate))
            {
                return SubtractFromDate((NodaTime.LocalDate)one.Value, two, NodaTime.PeriodUnits.Days | NodaTime.PeriodUnits.HourMinuteSecond);
            }
            if (one.ValueType == typeof(NodaTime.LocalTime))
            {
                return SubtractFromTime((NodaTime.LocalTime)one.Value, two, NodaTime.PeriodUnits.Days | NodaTime.PeriodUnits.HourMinuteSecond);
            }

            // Any first operand type not matched above is rejected, with that type's name in the
            // message.
            throw new NotImplementedException($"{nameof(SubDate)} can not handle {one.ValueType}");
        }
    }
}
