/*
 * Evaluates a numeric operation over a list of operand formulas. Init takes the INumberCalculation
 * for the operation from the injected dictionary, creates one watcher per operand and subscribes
 * to each; every change then collects all operand values and passes them to that calculation. Each
 * operand is first tried as a single nullable number and, if no such watcher is registered, as a
 * list of numbers, so both shapes can be mixed. Changes are compared with AboutEquals, so only a
 * result that AboutEquals judges different raises ValueChanged.
 */
using Autofac.Core.Registration;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class NumberCalculationWatcher : IValueWatcher<double?>
    {
        private readonly ILogicFactory logicFactory;
        /// <summary>
        /// Maps each operation to its implementation; an operation missing from the map makes Init
        /// throw InvalidOperationException.
        /// </summary>
        private readonly IReadOnlyDictionary<NumberCalculation.OperationEnum, INumberCalculation> calculations;

        public event Action ValueChanged;

        public NumberCalculationWatcher(ILogicFactory logicFactory, IReadOnlyDictionary<NumberCalculation.OperationEnum, INumberCalculation> calculations)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
            if (calculations == null) throw new ArgumentNullException(nameof(calculations));

            this.logicFactory = logicFactory;
            this.calculations = calculations;
        }

        private double? value;
        public double? Value
        {
            get => value;
            private set
            {
                if (value.AboutEquals(this.value)) return;

                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        /// <summary>
        /// Collects the current operand values, in the order of V, into an array for the
        /// calculation; it fails in EnsureNotNull if Init has not run.
        /// </summary>
        private double?[] GetValues() => EnsureNotNull.For(() => watchers).GetValues<double?>().ToArray();

        private double? CalcValue() =>
            EnsureNotNull.For(() => calculation).Calculate(GetValues());

        private void ChildChanged() => Value = CalcValue();

        private INumberCalculation calculation;
        private List<IValueWatcher> watchers;


        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            {
                var numberCalculations = (NumberCalculation) valueType;
                if (!calculations.ContainsKey(numberCalculations.Op))
                    throw new InvalidOperationException(
                        $"unknown number calculation {numberCalculations.Op}");
                calculation = calculations[numberCalculations.Op];
                // V is required; Select is lazy, so the ToList below forces every watcher to be
                // created and subscribed before the first calculation.
                watchers = EnsureNotNull.ForArgumentMember(() => numberCalculations.V, nameof(valueType))
                    .Select(v =>
                    {
                        try
                        {
                            var watcher = logicFactory.CreateValueWatcher<double?>(v, targetModule);
                            watcher.ValueChanged += ChildChanged;
                            return (IValueWatcher) watcher;
                        }
                        catch (ComponentNotRegisteredException) 
                        {
                            var watcher = logicFactory.CreateValueWatcher<List<double?>>(v, targetModule);
                            watcher.ValueChanged += ChildChanged;
                            return (IValueWatcher) watcher;
                        }
                    })
                    .ToList();
            }
            // Computes the first result once all operand watchers exist.
            this.Value = CalcValue();
        }
    }
}
