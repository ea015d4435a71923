/*
 * Holds the shared definition and watcher plumbing for the value-to-text calculations, plus the
 * period case itself. Period2StringCalculationsBase carries the operation Op and the source
 * definition V; each watcher's Init casts its definition, builds a typed child watcher for V
 * through the logic factory, subscribes ChildChanged to it and calls ChildChanged once.
 * ChildChanged stores CalcValue's result in Value, whose setter raises ValueChanged only when the
 * text differs by content, so equal recomputations stay silent. For periods, CalcValue renders the
 * normalized period as a compact list of units.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2StringCalculations
{
    [ValueTypeBase.Implementation("period2string", typeof(Period2StringCalculationWatcher))]
    public class Period2StringCalculations : Period2StringCalculationsBase
    {
        public override string Type => "period2string";
    }

    public abstract class Period2StringCalculationsBase : ValueType
    {
        public enum OperationEnum : int
        {
            /// <summary>
            /// Text is the only operation; every watcher's CalcValue throws
            /// ArgumentOutOfRangeException for any other Op value.
            /// </summary>
            Text = 0,
        }

        public OperationEnum Op { get; set; }

        public ValueTypeBase? V { get; set; }
    }

    public class Period2StringCalculationWatcher : Period2StringCalculationWatcherBase
    {
        private Period2StringCalculations? calculation;
        private IValueWatcher<Period?>? watcher;

        public Period2StringCalculationWatcher(ILogicFactory logicFactory) : base(logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        protected override string? CalcValue()
        {
            var op = EnsureNotNull.For(() => calculation).Op;
            var p = EnsureNotNull.For(() => watcher).Value;

            return op switch
            {
                Period2StringCalculations.OperationEnum.Text => (p == null) ? null : FormatPeriodAsString(p),
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        public override void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            
            calculation = (Period2StringCalculations)valueType;

            var vt = EnsureNotNull.ForArgumentMember(() => calculation.V, nameof(valueType));
            watcher = logicFactory.CreateValueWatcher<Period?>(vt, targetModule);
            watcher.ValueChanged += ChildChanged;
            ChildChanged();
        }

        [System.ComponentModel.Localizable(false)]
        private static string FormatPeriodAsString(Period val)
        {
            // Only non-zero units are listed, largest first, joined by single spaces: 1 year 2
            // days 5 seconds gives "1y 2d 5s". Sub-second parts are never printed, so 500
            // milliseconds alone gives "0s".
            var lst = new List<string>();
            // Normalize folds weeks into days and carries overflowing time units, so 90 minutes
            // prints as "1h 30min".
            val = val.Normalize();
            if (val.Years != 0) lst.Add(string.Format("{0}y", val.Years));
            if (val.Months != 0) lst.Add(string.Format("{0}m", val.Months));
            if (val.Days != 0) lst.Add(string.Format("{0}d", val.Days));
            if (val.Hours != 0) lst.Add(string.Format("{0}h", val.Hours));
            if (val.Minutes != 0) lst.Add(string.Format("{0}min", val.Minutes));
            if (val.Seconds != 0) lst.Add(string.Format("{0}s", val.Seconds));
            if (lst.Any()) return lst.Aggregate((i, j) => i + " " + j);
            return "0s";
        }
    }

    public abstract class Period2StringCalculationWatcherBase : IValueWatcher<string?>
    {
        protected readonly ILogicFactory logicFactory;
        private string? value;

        public abstract void Init(ValueTypeBase valueType, IModule targetModule);

        protected abstract string? CalcValue();

        /// <summary>
        /// Created per watcher with user overrides switched off, so formatting follows the
        /// culture's own defaults rather than local machine settings.
        /// </summary>
        protected CultureInfo GermanDefaultCulture { get; } = new CultureInfo("de-DE", false);

        protected Period2StringCalculationWatcherBase(ILogicFactory logicFactory)
        {
            this.logicFactory = logicFactory;
        }

        public event Action? ValueChanged;

        public String? Value
        {
            get => value;

            private set
            {
                if (value != this.value)
                {
                    this.value = value;
                    ValueChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Called by Init and on every child ValueChanged; because value starts as null, a null
        /// first result raises no event.
        /// </summary>
        protected void ChildChanged()
        {
            Value = CalcValue();
        }
    }
}
