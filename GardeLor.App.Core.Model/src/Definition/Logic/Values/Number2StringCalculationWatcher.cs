/*
 * Turns a number formula into text: Init reads the operand V of a Number2StringCalculations,
 * creates a double watcher for it and recomputes the string each time that watcher changes. The
 * only operation, Text, formats with German culture, and the setter raises ValueChanged only when
 * the resulting string differs.
 */
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.IoC;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class Number2StringCalculationWatcher : IValueWatcher<string>
    {
        private readonly ILogicFactory logicFactory;

        public Number2StringCalculationWatcher(ILogicFactory logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));

            this.logicFactory = logicFactory;
        }

        public event Action ValueChanged;
        private string value;

        public string Value
        {
            get => value;
            private set
            {
                if (value == this.value) return;

                this.value = value;
                ValueChanged?.Invoke();
            }
        }
        
        /// <summary>
        /// With de-DE and the default format, 1234.5 becomes "1234,5", with a comma decimal
        /// separator and no group separators; a null number gives null text. Any other Op throws
        /// ArgumentOutOfRangeException, and a call before Init fails in EnsureNotNull.
        /// </summary>
        private string CalcValue() =>
            EnsureNotNull.For(() => numberCalculation).Op switch
            {
                Number2StringCalculations.OperationEnum.Text
                    => EnsureNotNull.For(() => watcher).Value?.ToString(new CultureInfo("de-DE", false)),
                _
                    => throw new ArgumentOutOfRangeException()
            };


        /// <summary>
        /// Runs on each operand change and feeds the recomputed text through the change-checking
        /// setter.
        /// </summary>
        private void ChildChanged() => Value = CalcValue();

        private Number2StringCalculations numberCalculation;
        private IValueWatcher<double?> watcher;

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            // A valueType that is not Number2StringCalculations throws InvalidCastException, and a
            // missing V fails the check below.
            numberCalculation = (Number2StringCalculations)valueType;
            var numberType = EnsureNotNull.ForArgumentMember(() => numberCalculation.V,
                nameof(valueType));

            watcher = logicFactory.CreateValueWatcher<double?>(numberType, targetModule);
            watcher.ValueChanged += ChildChanged;
            // Sets the first text after subscribing, so Value shows the operand even if it never
            // changes.
            this.Value = CalcValue();
        }
    }
}
