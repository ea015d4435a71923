/*
 * Adds the IsRequired flag, false by default, for IRequirableBrick.
 */
namespace GardeLor.App.Core.Model.Definition
{
    public abstract class RequireableAbstractBrick : AbstractBrick, IRequirableBrick
    {
        public bool IsRequired
        {
            get;
            set;
        }
    }
}
