/*
 * Computes a number from text expressions: either the length of a normalized string or the
 * one-based position of a search string within it. Init creates child watchers in a fixed order
 * (the text, then for TextPos the search string and an optional start) and subscribes to each. Any
 * child change recomputes the whole result. The operation logic lives here instead of in injected
 * strategies, and CalcValue reads the children by index, so the order in which Init adds them is
 * what both sides rely on. ValueChanged is raised only when DoubleExtension.AboutEquals reports a
 * difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class String2NumberCalculationWatcher : IValueWatcher<double?>
    {
        private readonly ILogicFactory logicFactory;
        private double? value;

        /// <summary>
        /// Kept so that every recompute can read Op.
        /// </summary>
        private String2NumberCalculation string2NumberCalculation;
        private List<IValueWatcher> watchers;

        public event Action ValueChanged;

        public String2NumberCalculationWatcher(
            ILogicFactory logicFactory)
        {
            if (logicFactory == null)
                throw new ArgumentNullException(nameof(logicFactory));

            this.logicFactory = logicFactory;
        }

        public double? Value
        {
            get => value;
            private set
            {
                if (Shared.DoubleExtension.AboutEquals(value, this.value))
                    return;
                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        /// <summary>
        /// Returns the child string at the given index, Unicode-normalized. The result is null when
        /// the list is missing or too short, when that child is not a string watcher, or when its
        /// value is null.
        /// </summary>
        private string NormalizedStringFromWatcher(int index)
        {
            return (watchers?.Skip(index).FirstOrDefault() as IValueWatcher<string>)?.Value?.Normalize();
        }

        private double? CalcValue()
        {
            var op = EnsureNotNull.For(() => string2NumberCalculation).Op;
            switch (op)
            {
                case String2NumberCalculation.OperationEnum.Length:
                {
                    var val = NormalizedStringFromWatcher(0);
                    // A missing or null text gives 0 rather than null. Example: "abc" gives 3.
                    return val?.Length ?? (double?) 0;
                }

                case String2NumberCalculation.OperationEnum.TextPos:
                    return CalcTextPos();
                default: throw new ArgumentOutOfRangeException(op.ToString());
            }
        }

        /// <summary>
        /// Collects the text, the search string and a zero-based start index; any null input makes
        /// the whole position null. With three watchers, the third gives a one-based start that is
        /// truncated toward zero. Example: 2.7 becomes (int)2.7 - 1 = 1.
        /// </summary>
        private (string, string, int)? GetTextPosParameters()
        {
            var textVal = NormalizedStringFromWatcher(0);
            if (textVal == null)
                return null;
            var stringVal = NormalizedStringFromWatcher(1);
            if (stringVal == null)
                return null;
            // Without a start watcher, the search begins at the first character.
            var startIndex = 0;
            if (watchers == null)
                return null;
            if (watchers.Count == 3)
            {
                var val3 = watchers[2] as IValueWatcher<double?>;
                if (val3?.Value == null)
                    return null;
                startIndex = (int) val3.Value.Value - 1;
            }

            return (textVal, stringVal, startIndex);
        }

        private double? CalcTextPos()
        {
            var parameters = GetTextPosParameters();
            if (parameters == null)
                return null;
            var (textVal, stringVal, startIndex) = parameters.Value;

            // Clamps the start into [0, textVal.Length] so that IndexOf accepts it. A start of 0
            // or below becomes 0. A start past the end becomes the length, where only an empty
            // search string can match.
            startIndex = Math.Max(0, startIndex);
            startIndex = Math.Min(startIndex, textVal.Length);

            // Shifts the zero-based ordinal match to one-based, so "not found" (-1) becomes 0 and
            // then null. Example: "hello", "l", start 0 gives IndexOf 2, so the result is 3.
            int? val = textVal.IndexOf(stringVal, startIndex, StringComparison.Ordinal) + 1;
            val = val > 0 ? val : null;
            return val == null ? null : (double?) val;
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

            string2NumberCalculation = (String2NumberCalculation) valueType;
            var v = EnsureNotNull.ForArgumentMember(() => string2NumberCalculation.V, nameof(valueType));
            if (watchers == null)
                watchers = new List<IValueWatcher>();
            // Length watches only V. TextPos also watches the entries of Params.
            switch (string2NumberCalculation.Op)
            {
                case String2NumberCalculation.OperationEnum.Length:
                {
                    var w0 = logicFactory.CreateValueWatcher<string>(v, targetModule);
                    w0.ValueChanged += ChildChanged;
                    watchers.Add(w0);
                }
                    break;
                case String2NumberCalculation.OperationEnum.TextPos:
                    CreateTextPosWatchers(targetModule);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Computes the first value from the new children.
            Value = CalcValue();
        }

        /// <summary>
        /// Adds the text watcher from V and the search watcher from Params[0]. A start watcher from
        /// Params[1] is added only when Params has exactly two entries. An empty Params makes p[0]
        /// throw IndexOutOfRangeException.
        /// </summary>
        private void CreateTextPosWatchers(IModule targetModule)
        {
            var n = EnsureNotNull.For(() => string2NumberCalculation);
            var v = EnsureNotNull.For(() => n.V);
            var p = EnsureNotNull.For(() => n.Params);
            var w = EnsureNotNull.For(() => watchers);
            var w0 = logicFactory.CreateValueWatcher<string>(v, targetModule);
            var w1 = logicFactory.CreateValueWatcher<string>(p[0], targetModule);

            w0.ValueChanged += ChildChanged;
            w1.ValueChanged += ChildChanged;
            w.Add(w0);
            w.Add(w1);

            if (p.Length != 2)
                return;

            var w2 = logicFactory.CreateValueWatcher<double?>(p[1], targetModule);
            w2.ValueChanged += ChildChanged;
            w.Add(w2);
        }
    }
}
