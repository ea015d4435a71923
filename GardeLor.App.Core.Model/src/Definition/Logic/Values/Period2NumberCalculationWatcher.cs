/*
 * Turns a Period-valued sub-expression into a nullable number and keeps that number current. Init
 * casts the definition to Period2NumberCalculation and takes the IPeriod2NumberCalculation stored
 * for its Op in the injected dictionary. It then builds one child Period watcher from V through
 * the logic factory. Each change of that child recomputes the number, and the Value setter raises
 * ValueChanged only when the number differs. Init must run before the value means anything,
 * because CalcValue needs both the calculation and the child watcher, and only Init assigns them.
 */
using System;
using System.Collections.Generic;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values.Period2NumberCalculations;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class Period2NumberCalculationWatcher : IValueWatcher<double?>
    {
        private readonly ILogicFactory logicFactory;
        /// <summary>
        /// Maps each operation to its strategy. An Op with no entry here makes Init throw
        /// InvalidOperationException before any child watcher is created.
        /// </summary>
        private readonly IReadOnlyDictionary<Period2NumberCalculation.OperationEnum, IPeriod2NumberCalculation> calculations;
        private double? value;
        private IValueWatcher<Period> watcher;
        private IPeriod2NumberCalculation calculation;

        public event Action ValueChanged;

        public Period2NumberCalculationWatcher(
            ILogicFactory logicFactory,
            IReadOnlyDictionary<Period2NumberCalculation.OperationEnum, IPeriod2NumberCalculation> calculations)
        {
            if (logicFactory == null)
                throw new ArgumentNullException(nameof(logicFactory));
            if (calculations == null)
                throw new ArgumentNullException(nameof(calculations));

            this.logicFactory = logicFactory;
            this.calculations = calculations;
        }

        public double? Value
        {
            get => value;
            private set
            {
                // The static Equals compares the boxed nullable values, so setting the same number
                // again, or null over null, raises no event.
                if (Equals(this.value, value))
                    return;
                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        private double? CalcValue()
        {
            // Both fields are assigned only in Init, so a recompute before Init runs stops at
            // these EnsureNotNull checks.
            var calc = EnsureNotNull.For(() => calculation);
            var watch = EnsureNotNull.For(() => watcher);
            return calc.Calculate(watch);
        }

        private void ChildChanged()
        {
            Value = CalcValue();
        }

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null)
                throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null)
                throw new ArgumentNullException(nameof(targetModule));

            // This is a direct cast, so a definition of any other type throws InvalidCastException
            // instead of yielding null.
            var periodCalculation = (Period2NumberCalculation) valueType;
            if (!calculations.ContainsKey(periodCalculation.Op))
                throw new InvalidOperationException($"unknown date calculation {periodCalculation.Op}");

            var v = EnsureNotNull.ForArgumentMember(() => periodCalculation.V, nameof(valueType));
            calculation = calculations[periodCalculation.Op];
            // Every listed operation needs the same single Period input. An Op that is not listed
            // throws here, even when the dictionary holds a strategy for it.
            switch (periodCalculation.Op)
            {
                case Period2NumberCalculation.OperationEnum.TotalDays:
                case Period2NumberCalculation.OperationEnum.TotalHours:
                case Period2NumberCalculation.OperationEnum.TotalMinutes:
                case Period2NumberCalculation.OperationEnum.TotalSeconds:
                case Period2NumberCalculation.OperationEnum.Seconds:
                case Period2NumberCalculation.OperationEnum.Minutes:
                case Period2NumberCalculation.OperationEnum.Hours:
                case Period2NumberCalculation.OperationEnum.Days:
                    {
                        watcher = logicFactory.CreateValueWatcher<Period>(v, targetModule);
                        // The subscription makes every change of the child's Period recompute this
                        // watcher's number.
                        watcher.ValueChanged += ChildChanged;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Computes the first value. If it is not null, subscribers get ValueChanged during
            // Init.
            Value = CalcValue();
        }
    }
}
