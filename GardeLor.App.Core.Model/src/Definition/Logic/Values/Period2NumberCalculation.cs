/*
 * Describes turning the period formula V into a number, registered as "period2number" with
 * Period2NumberCalculationWatcher; Op picks which total or component value is returned.
 */
using System;
using NodaTime;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    [ValueTypeBase.ImplementationAttribute( "period2number", typeof(Period2NumberCalculationWatcher))]
    public class Period2NumberCalculation : ValueType
    {

        public enum OperationEnum
        {
            TotalDays,
            TotalHours,
            TotalMinutes,
            TotalSeconds,
            Days,
            Hours,
            Minutes,
            Seconds
        }

        public OperationEnum Op { get; set; }
        public ValueTypeBase V { get; set; }

        public override string Type => "period2number";
    }
}
