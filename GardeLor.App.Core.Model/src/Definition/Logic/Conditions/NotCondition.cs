/*
 * Defines a negation node that holds one child value V and is registered under the key "op_not"
 * with NotWatcher. GetInstanceKey joins "op_" and Op to give "op_not", the same key as the
 * attribute.
 */
namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {
    /// <inheritdoc />
    [ValueTypeBase.Implementation("op_not", typeof(NotWatcher))]
    public class NotCondition : ValueTypeBase {

        /// <inheritdoc />
        public string Op => "not";

        /// <summary>
        /// Value to negate
        /// </summary>
        public ValueTypeBase V { get; set; }

        /// <inheritdoc />
        public override string GetInstanceKey() {
            return "op_" + Op;
        }

    }

}
