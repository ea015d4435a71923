/*
 * Defines a "localdatetime2string" value and its watcher. Init casts the definition, creates a
 * child watcher for the LocalDateTime source V, hooks ChildChanged to it and computes once; from
 * then on every change of the source recomputes the text, formatted with the "g" pattern under the
 * de-DE culture. CalcValue depends on both fields that Init sets.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2StringCalculations
{
    /// <summary>
    /// The attribute key matches the string returned by Type.
    /// </summary>
    [ValueTypeBase.Implementation("localdatetime2string", typeof(LocalDateTime2StringCalculationWatcher))]
    public class LocalDateTime2StringCalculations : Period2StringCalculationsBase
    {
        public override string Type => "localdatetime2string";
    }

    public class LocalDateTime2StringCalculationWatcher : Period2StringCalculationWatcherBase
    {
        private LocalDateTime2StringCalculations? calculation;
        private IValueWatcher<NodaTime.LocalDateTime?>? watcher;

        public LocalDateTime2StringCalculationWatcher(ILogicFactory logicFactory) : base(logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        public override void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            
            calculation = (LocalDateTime2StringCalculations)valueType;

            var vt = EnsureNotNull.ForArgumentMember(() => calculation.V, nameof(valueType));
            watcher = logicFactory.CreateValueWatcher<NodaTime.LocalDateTime?>(vt, targetModule);
            // The handler is attached before the initial ChildChanged call so the first value and
            // all later updates go through the same path.
            watcher.ValueChanged += ChildChanged;
            ChildChanged();
        }

        /// <summary>
        /// An unset date-time produces null text; only the Text operation is supported, other Op
        /// values throw.
        /// </summary>
        protected override string? CalcValue() 
            => EnsureNotNull.For(() => calculation).Op switch
            {
                LocalDateTime2StringCalculations.OperationEnum.Text => EnsureNotNull.For(() => watcher).Value?.ToString("g", GermanDefaultCulture),
                _ => throw new ArgumentOutOfRangeException(),
            };
    }
}
