/*
 * Defines an "offsetdatetime2string" value and its watcher. Init casts the definition, builds a
 * child watcher for the OffsetDateTime source V, subscribes ChildChanged and runs it once, so the
 * text is filled at once and then follows every source change. The text is produced with the
 * "l<G>" pattern under the de-DE culture. Init has to run before CalcValue.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2StringCalculations
{
    /// <summary>
    /// The attribute key is the same string that Type returns.
    /// </summary>
    [ValueTypeBase.Implementation("offsetdatetime2string", typeof(OffsetDateTime2StringCalculationWatcher))]
    public class OffsetDateTime2StringCalculations : Period2StringCalculationsBase
    {
        public override string Type => "offsetdatetime2string";
    }

    public class OffsetDateTime2StringCalculationWatcher : Period2StringCalculationWatcherBase
    {
        private OffsetDateTime2StringCalculations? calculation;
        private IValueWatcher<NodaTime.OffsetDateTime?>? watcher;

        public OffsetDateTime2StringCalculationWatcher(ILogicFactory logicFactory) : base(logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        public override void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            
            calculation = (OffsetDateTime2StringCalculations)valueType;

            var vt = EnsureNotNull.ForArgumentMember(() => calculation.V, nameof(valueType));
            watcher = logicFactory.CreateValueWatcher<NodaTime.OffsetDateTime?>(vt, targetModule);
            // Subscribing before the first direct call keeps the initial value and later updates
            // on one path without a gap.
            watcher.ValueChanged += ChildChanged;
            ChildChanged();
        }

        /// <summary>
        /// A null offset date-time gives null text; only Text is handled and other Op values throw.
        /// </summary>
        protected override string? CalcValue() 
            => EnsureNotNull.For(() => calculation).Op switch
            {
                OffsetDateTime2StringCalculations.OperationEnum.Text => EnsureNotNull.For(() => watcher).Value?.ToString("l<G>", GermanDefaultCulture),
                _ => throw new ArgumentOutOfRangeException(),
            };
    }
}
