/*
 * Computes a NodaTime Period from a list of date/time operands and keeps it current. The
 * constructor receives every calculation, keyed by operation. Init picks the one for the
 * definition's Op, builds an AnyDateTime watcher for each operand, subscribes to them and computes
 * the first value. Every operand change runs the selected calculation again over all operand
 * watchers, and ValueChanged is raised only when the new Period differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations
{
    public class LocalDateTimeCalculationWatcher : IValueWatcher<NodaTime.Period>
    {
        private readonly ILogicFactory logicFactory;

        readonly IReadOnlyDictionary<LocalDateTimeCalculation.OperationEnum, IDateCalculation> calculations;

        private NodaTime.Period value = default!;
        public NodaTime.Period Value
        {
            get => value;
            private set
            {
                // The static Equals handles null on either side. This matters because the field
                // starts as null and a calculation such as SubDate can return null.
                if (Equals(this.value, value)) return;
                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        private List<IValueWatcher<AnyDateTime>> watchers = default!;
        private IDateCalculation calculation = default!;

        public event Action ValueChanged = default!;

        public LocalDateTimeCalculationWatcher(
            ILogicFactory logicFactory,
            IReadOnlyDictionary<LocalDateTimeCalculation.OperationEnum, IDateCalculation> calculations)
        {
            if (logicFactory == null)
            {
                throw new ArgumentNullException(nameof(logicFactory));
            }
            if (calculations == null)
            {
                throw new ArgumentNullException(nameof(calculations));
            }

            this.logicFactory = logicFactory;
            this.calculations = calculations;
        }

        private NodaTime.Period CalcValue()
        {
            var calc = EnsureNotNull.For(() => calculation);
            var watchers = EnsureNotNull.For(() => this.watchers);
            return calc.Calculate(watchers);
        }

        private void ChildChanged()
        {
            Value = CalcValue();
        }

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null)
            {
                throw new ArgumentNullException(nameof(valueType));
            }
            if (targetModule == null)
            {
                throw new ArgumentNullException(nameof(targetModule));
            }
            
            var dateCalculation = (LocalDateTimeCalculation)valueType;
            // The key is checked first so that an operation with no registered calculation fails
            // with a message naming that operation, not with a bare KeyNotFoundException.
            if (!calculations.ContainsKey(dateCalculation.Op))
            {
                throw new InvalidOperationException($"unknown date calculation {dateCalculation.Op}");
            }
            calculation = calculations[dateCalculation.Op];

            // The operand order from V is kept, because calculations read the operands by
            // position.
            watchers = EnsureNotNull.ForArgumentMember<IList<ValueTypeBase>>(() => dateCalculation.V, nameof(valueType)).Select(v =>
                {
                    var w = logicFactory.CreateValueWatcher<AnyDateTime>(v, targetModule);
                    w.ValueChanged += ChildChanged;
                    return w;
                }).ToList();
            Value = CalcValue();
        }
    }
}
