/*
 * Evaluates a string calculation and keeps the result current. Init checks that the definition is
 * a StringCalculation, selects the injected IStringCalculation for its Op, and creates typed child
 * watchers from V in operand order. Each child's ValueChanged recomputes by passing the whole
 * watcher list to that strategy. Value raises ValueChanged only when the string differs. Unlike
 * the Period watchers, CalcValue returns null rather than failing when Init has not yet set the
 * calculation or the watchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac.Core.Registration;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values.StringCalculations;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class StringCalculationWatcher : IValueWatcher<string>
    {
        private readonly ILogicFactory logicFactory;
        /// <summary>
        /// Holds one strategy per operation. An Op with no entry here makes Init throw before any
        /// child watcher is created.
        /// </summary>
        private readonly IReadOnlyDictionary<StringCalculation.OperationEnum, IStringCalculation>
            calculations;

        private string value;
        private List<IValueWatcher> watchers;
        private IStringCalculation calculation;

        public event Action ValueChanged;

        public StringCalculationWatcher(
            ILogicFactory logicFactory,
            IReadOnlyDictionary<StringCalculation.OperationEnum, IStringCalculation>
                calculations)
        {
            if (logicFactory == null)
                throw new ArgumentNullException(nameof(logicFactory));
            if (calculations == null)
                throw new ArgumentNullException(nameof(calculations));

            this.logicFactory = logicFactory;
            this.calculations = calculations;
        }

        public string Value
        {
            get => value;
            private set
            {
                // String == compares the characters, so an equal string raises no event, and null
                // over null counts as equal.
                if (value == this.value)
                    return;
                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        private string CalcValue()
        {
            // Until Init has stored both the strategy and the watcher list, the result is null.
            if (calculation == null || watchers == null)
                return null;
            return calculation
                .Calculate(watchers);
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

            // With an as-cast, a definition of the wrong type ends in ArgumentNullException on
            // valueType, not InvalidCastException.
            var stringCalc = valueType as StringCalculation;
            if (stringCalc == null)
                throw new ArgumentNullException(nameof(valueType));
            if (!calculations.ContainsKey(stringCalc.Op))
                throw new InvalidOperationException($"unknown number calculation {stringCalc.Op}");

            var v = EnsureNotNull.ForArgumentMember(() => stringCalc.V, nameof(valueType));
            calculation = calculations[stringCalc.Op];
            switch (stringCalc.Op)
            {
                // Concat and Join take any number of operands, and each operand may be a single
                // string or a list of strings.
                case StringCalculation.OperationEnum.Concat:
                case StringCalculation.OperationEnum.Join:
                    watchers
                        = v
                            .Select(x => InitValueWatcher(x, targetModule))
                            .ToList();
                    break;
                // Right and Left take the text as operand 0 and a character count as operand 1.
                // Example: Left with V = ["hello", 2] builds a string watcher and a double?
                // watcher and gives "he".
                case StringCalculation.OperationEnum.Right:
                case StringCalculation.OperationEnum.Left:
                    {
                        if (watchers == null)
                            watchers = new List<IValueWatcher>();

                        var w0 = logicFactory.CreateValueWatcher<string>(v[0], targetModule);
                        var w1 = logicFactory.CreateValueWatcher<double?>(v[1], targetModule);

                        w0.ValueChanged += ChildChanged;
                        w1.ValueChanged += ChildChanged;
                        watchers.Add(w0);
                        watchers.Add(w1);
                    }
                    break;
                // SubText takes the text followed by two numbers, so V needs at least three
                // entries.
                case StringCalculation.OperationEnum.SubText:
                    {
                        if (watchers == null)
                            watchers = new List<IValueWatcher>();

                        var w0 = logicFactory.CreateValueWatcher<string>(v[0], targetModule);
                        var w1 = logicFactory.CreateValueWatcher<double?>(v[1], targetModule);
                        var w2 = logicFactory.CreateValueWatcher<double?>(v[2], targetModule);

                        w0.ValueChanged += ChildChanged;
                        w1.ValueChanged += ChildChanged;
                        w2.ValueChanged += ChildChanged;
                        watchers.Add(w0);
                        watchers.Add(w1);
                        watchers.Add(w2);
                    }
                    break;
                // Replace takes three string operands in V order, and V needs at least three
                // entries.
                case StringCalculation.OperationEnum.Replace:
                    {
                        if (watchers == null)
                            watchers = new List<IValueWatcher>();


                        var w0 = logicFactory.CreateValueWatcher<string>(v[0], targetModule);
                        var w1 = logicFactory.CreateValueWatcher<string>(v[1], targetModule);
                        var w2 = logicFactory.CreateValueWatcher<string>(v[2], targetModule);

                        w0.ValueChanged += ChildChanged;
                        w1.ValueChanged += ChildChanged;
                        w2.ValueChanged += ChildChanged;
                        watchers.Add(w0);
                        watchers.Add(w1);
                        watchers.Add(w2);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Computes the first value from the new children.
            Value = CalcValue();
        }

        /// <summary>
        /// Tries a string watcher first. If the factory raises ComponentNotRegisteredException, it
        /// falls back to a List&lt;string&gt; watcher. Either way the child is subscribed before it
        /// is returned, and other exceptions propagate.
        /// </summary>
        private IValueWatcher InitValueWatcher(ValueTypeBase v, IModule targetModule)
        {
            try
            {
                var valueWatcher
                    = logicFactory.CreateValueWatcher<string>(v, targetModule);
                valueWatcher.ValueChanged += ChildChanged;
                return valueWatcher;
            }
            catch (ComponentNotRegisteredException)
            {
                var listValueWatcher
                    = logicFactory.CreateValueWatcher<List<string>>(v, targetModule);
                listValueWatcher.ValueChanged += ChildChanged;
                return listValueWatcher;
            }
        }
    }
}
