namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {

    /// <inheritdoc />
    [ValueTypeBase.Implementation("ct_offsetdatetime", typeof(OffsetDateTimeCompareWatcher))]
    public class OffsetDateTimeCompareCondition : CompareConditionBase {

        /// <inheritdoc />
        public override string CompareType => "offsetdatetime";

    }

}
