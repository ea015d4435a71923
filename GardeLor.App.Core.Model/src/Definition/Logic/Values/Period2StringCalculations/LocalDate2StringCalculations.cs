/*
 * Defines a "date2string" value and the watcher that keeps its text current. Init builds a typed
 * child watcher for the LocalDate source V through the logic factory and subscribes to it, and
 * each child change reruns CalcValue, which formats the date with the "d" pattern under the de-DE
 * culture. Init must run before CalcValue is used.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2StringCalculations
{
    /// <summary>
    /// The key in the attribute is the same one Type returns below.
    /// </summary>
    [ValueTypeBase.Implementation("date2string", typeof(LocalDate2StringCalculationWatcher))]
    public class LocalDate2StringCalculations : Period2StringCalculationsBase
    {
        public override string Type => "date2string";
    }

    public class LocalDate2StringCalculationWatcher : Period2StringCalculationWatcherBase
    {
        private LocalDate2StringCalculations? calculation;
        private IValueWatcher<NodaTime.LocalDate?>? watcher;

        public LocalDate2StringCalculationWatcher(ILogicFactory logicFactory) : base(logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        public override void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            
            calculation = (LocalDate2StringCalculations)valueType;

            var vt = EnsureNotNull.ForArgumentMember(() => calculation.V, nameof(valueType));
            watcher = logicFactory.CreateValueWatcher<NodaTime.LocalDate?>(vt, targetModule);
            // Subscribing before the first ChildChanged means no later change is missed; the
            // direct call then sets the initial text.
            watcher.ValueChanged += ChildChanged;
            ChildChanged();
        }

        /// <summary>
        /// A null date gives a null string; any Op other than Text throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected override string? CalcValue() 
            => EnsureNotNull.For(() => calculation).Op switch
            {
                LocalDate2StringCalculations.OperationEnum.Text => EnsureNotNull.For(() => watcher).Value?.ToString("d", GermanDefaultCulture),
                _ => throw new ArgumentOutOfRangeException(),
            };
    }
}
