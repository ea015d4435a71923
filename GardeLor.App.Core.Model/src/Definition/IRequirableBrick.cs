/*
 * Gives a brick a required flag that can be set.
 */
namespace GardeLor.App.Core.Model.Definition
{
    public interface IRequirableBrick
    {
        bool IsRequired { get; set; }
    }
}
