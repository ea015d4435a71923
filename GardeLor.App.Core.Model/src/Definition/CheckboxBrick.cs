/*
 * Checkbox brick that derives from AbstractBrick directly, so it has no IsRequired flag;
 * InitialState is false unless set.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Checkbox")]

    /// <summary>
    ///     A Checkbox brick.
    /// </summary>
    public class CheckboxBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "Checkbox"; }
        }

        public bool InitialState
        {
            get;
            set;
        }
    }
}
