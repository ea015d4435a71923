/*
 * Requirable ScanCode brick with a ValidationPattern string; unlike InputBrick it has no
 * HasValidationPattern helper.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "ScanCode")]
    public class ScanCodeBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "ScanCode"; }
        }

        public string ValidationPattern
        {
            get;
            set;
        }
    }
}
