/*
 * Defines a "time2string" value and its watcher. Init reads the source definition V, asks the
 * logic factory for a LocalTime watcher on it, subscribes ChildChanged and calls it once; each
 * recomputation formats the time with the "t" pattern under the de-DE culture. The fields set in
 * Init must be present before CalcValue runs.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;
namespace GardeLor.App.Core.Model.Definition.Logic.Values.Period2StringCalculations
{
    /// <summary>
    /// The attribute repeats the "time2string" key from Type alongside the watcher type.
    /// </summary>
    [ValueTypeBase.Implementation("time2string", typeof(LocalTime2StringCalculationWatcher))]
    public class LocalTime2StringCalculations : Period2StringCalculationsBase
    {
        public override string Type => "time2string";
    }

    public class LocalTime2StringCalculationWatcher : Period2StringCalculationWatcherBase
    {
        private LocalTime2StringCalculations? calculation;
        private IValueWatcher<NodaTime.LocalTime?>? watcher;

        public LocalTime2StringCalculationWatcher(ILogicFactory logicFactory) : base(logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        public override void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            
            calculation = (LocalTime2StringCalculations)valueType;

            var vt = EnsureNotNull.ForArgumentMember(() => calculation.V, nameof(valueType));
            watcher = logicFactory.CreateValueWatcher<NodaTime.LocalTime?>(vt, targetModule);
            // Attaching first and then calling ChildChanged directly gives an initial value
            // without missing any change that follows.
            watcher.ValueChanged += ChildChanged;
            ChildChanged();
        }

        /// <summary>
        /// A missing time yields null text; any Op besides Text throws ArgumentOutOfRangeException.
        /// </summary>
        protected override string? CalcValue() 
            => EnsureNotNull.For(() => calculation).Op switch
            {
                LocalTime2StringCalculations.OperationEnum.Text => EnsureNotNull.For(() => watcher).Value?.ToString("t", GermanDefaultCulture),
                _ => throw new ArgumentOutOfRangeException(),
            };
    }
}
