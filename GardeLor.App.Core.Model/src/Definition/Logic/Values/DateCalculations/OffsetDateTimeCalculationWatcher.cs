/*
 * Produces a NodaTime Period from the operands of an OffsetDateTimeCalculation and refreshes it
 * whenever an operand changes. Init chooses the calculation once from the injected dictionary by
 * the definition's Op. Each operand definition becomes an AnyDateTime watcher subscribed to
 * ChildChanged, and the first value is computed at the end of Init. Change notification is raised
 * only for a Period that differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations
{
    public class OffsetDateTimeCalculationWatcher : IValueWatcher<NodaTime.Period>
    {
        private readonly ILogicFactory logicFactory;

        readonly IReadOnlyDictionary<OffsetDateTimeCalculation.OperationEnum, IDateCalculation> calculations;

        private NodaTime.Period value = default!;
        public NodaTime.Period Value
        {
            get => value;
            private set
            {
                // Equals(object, object) tolerates null, so a switch between null and a Period
                // still notifies, while two nulls in a row do not. SubDate yields null when an
                // operand is missing.
                if (Equals(this.value, value)) return;
                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        private List<IValueWatcher<AnyDateTime>> watchers = default!;
        private IDateCalculation calculation = default!;

        public event Action ValueChanged = default!;

        public OffsetDateTimeCalculationWatcher(
            ILogicFactory logicFactory,
            IReadOnlyDictionary<OffsetDateTimeCalculation.OperationEnum, IDateCalculation> calculations)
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
            
            var dateCalculation = (OffsetDateTimeCalculation)valueType;
            // An Op missing from the dictionary aborts Init with an InvalidOperationException that
            // names the operation.
            if (!calculations.ContainsKey(dateCalculation.Op))
            {
                throw new InvalidOperationException($"unknown date calculation {dateCalculation.Op}");
            }
            calculation = calculations[dateCalculation.Op];

            watchers = EnsureNotNull.ForArgumentMember<IList<ValueTypeBase>>(() => dateCalculation.V, nameof(valueType)).Select(v =>
                {
                    var w = logicFactory.CreateValueWatcher<AnyDateTime>(v, targetModule);
                    w.ValueChanged += ChildChanged;
                    return w;
                }).ToList();
            // Computed only after every operand watcher exists, because a calculation such as
            // SubDate indexes into the full list.
            Value = CalcValue();
        }
    }
}
