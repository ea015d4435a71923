/*
 * Requirable Signature brick that adds nothing beyond its Type and IsRequired.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Signature")]
    public class SignatureBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "Signature"; }
        }
    }
}
