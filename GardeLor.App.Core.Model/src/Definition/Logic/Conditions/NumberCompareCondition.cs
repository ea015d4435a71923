namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {

    /// <inheritdoc />
    [ValueTypeBase.Implementation("ct_number", typeof(NumberCompareWatcher))]
    public class NumberCompareCondition : CompareConditionBase {

        /// <inheritdoc />
        public override string CompareType => "number";

    }

}
