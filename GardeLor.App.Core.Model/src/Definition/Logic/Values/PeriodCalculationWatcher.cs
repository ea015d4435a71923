/*
 * Evaluates a Period calculation over child expressions and keeps the result current. Init casts
 * the definition to PeriodCalculation, takes the IPeriodCalculation stored for its Op, and builds
 * child watchers from V. Most operations get one watcher per operand; Mul_Period gets a Period
 * watcher followed by a number watcher. A change in any child recomputes over the whole watcher
 * list, and Value raises ValueChanged only when the Period differs. The list goes to the strategy
 * unchanged, so its order is the operand order the strategy sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values.PeriodCalculations;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class PeriodCalculationWatcher : IValueWatcher<Period>
    {
        private readonly ILogicFactory logicFactory;
        private readonly IReadOnlyDictionary<PeriodCalculation.OperationEnum, IPeriodCalculation> calculations;
        private Period value;
        /// <summary>
        /// Holds the child watchers in operand order. The elements can be Period,
        /// List&lt;Period&gt; or double? watchers, so the list uses the non-generic interface.
        /// </summary>
        private List<IValueWatcher> watchers;
        private IPeriodCalculation calculation;

        public event Action ValueChanged;

        public PeriodCalculationWatcher(
            ILogicFactory logicFactory,
            IReadOnlyDictionary<PeriodCalculation.OperationEnum, IPeriodCalculation> calculations)
        {
            if (logicFactory == null)
                throw new ArgumentNullException(nameof(logicFactory));
            if (calculations == null)
                throw new ArgumentNullException(nameof(calculations));

            this.logicFactory = logicFactory;
            this.calculations = calculations;
        }

        public Period Value
        {
            get => value;
            private set
            {
                // Uses Period's own equality, so a newly built but equal Period raises no event,
                // and null over null counts as equal.
                if (Equals(this.value, value))
                    return;
                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        private Period CalcValue()
        {
            var calc = EnsureNotNull.For(() => calculation);
            var w = EnsureNotNull.For(() => watchers);
            return calc.Calculate(w);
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

            var periodCalculation = (PeriodCalculation) valueType;
            if (!calculations.ContainsKey(periodCalculation.Op))
                throw new InvalidOperationException($"unknown date calculation {periodCalculation.Op}");

            var v = EnsureNotNull.ForArgumentMember(() => periodCalculation.V, nameof(valueType));
            calculation = calculations[periodCalculation.Op];
            switch (periodCalculation.Op)
            {
                case PeriodCalculation.OperationEnum.Add_Period:
                case PeriodCalculation.OperationEnum.Sub_Period:
                case PeriodCalculation.OperationEnum.Sum:
                case PeriodCalculation.OperationEnum.Min:
                case PeriodCalculation.OperationEnum.Max:
                case PeriodCalculation.OperationEnum.Avg:
                    // Aggregate operations take any number of operands. InitValueWatcher decides,
                    // per operand, whether it is watched as a single Period or as a list of
                    // Periods. ToList replaces the watcher list with a new one.
                    watchers = v.Select(
                                    x => InitValueWatcher(x, targetModule)).ToList();
                    break;

                case PeriodCalculation.OperationEnum.Mul_Period:
                    // Mul_Period reads only v[0] as the Period and v[1] as the factor, so any
                    // further operands are ignored and a list shorter than two makes the indexer
                    // fail. Example: V = [period, 3] yields watchers [Period watcher, double?
                    // watcher].
                    if (watchers == null)
                        watchers = new List<IValueWatcher>();
                    var w0 = logicFactory.CreateValueWatcher<Period>(v[0], targetModule);
                    var w1 = logicFactory.CreateValueWatcher<double?>(v[1], targetModule);
                    w0.ValueChanged += ChildChanged;
                    w1.ValueChanged += ChildChanged;
                    watchers.Add(w0);
                    watchers.Add(w1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Computes the first value, which raises ValueChanged if it differs from null.
            Value = CalcValue();
        }

        /// <summary>
        /// Tries a Period watcher first. If the factory raises ComponentNotRegisteredException for
        /// that definition, it falls back to a List&lt;Period&gt; watcher. Either way the child is
        /// subscribed before it is returned. Other exceptions propagate, and so does a failure of
        /// the fallback itself.
        /// </summary>
        private IValueWatcher InitValueWatcher(ValueTypeBase v, IModule targetModule)
        {
            try
            {
                var valueWatcher = logicFactory.CreateValueWatcher<Period>(v, targetModule);
                valueWatcher.ValueChanged += ChildChanged;
                return valueWatcher;
            }
            catch (Autofac.Core.Registration.ComponentNotRegisteredException)
            {
                var listValueWatcher = logicFactory.CreateValueWatcher<List<Period>>(v, targetModule);
                listValueWatcher.ValueChanged += ChildChanged;
                return listValueWatcher;
            }
        }
    }
}
