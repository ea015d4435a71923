namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {

    /// <inheritdoc />
    [ValueTypeBase.Implementation("ct_time", typeof(LocalTimeCompareWatcher))]
    public class LocalTimeCompareCondition : CompareConditionBase {

        /// <inheritdoc />
        public override string CompareType => "time";

    }

}
