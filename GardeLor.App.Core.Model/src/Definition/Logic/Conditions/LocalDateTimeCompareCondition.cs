namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {

    /// <inheritdoc />
    [ValueTypeBase.Implementation("ct_localdatetime", typeof(LocalDateTimeCompareWatcher))]
    public class LocalDateTimeCompareCondition : CompareConditionBase {

        /// <inheritdoc />
        public override string CompareType => "localdatetime";

    }

}
