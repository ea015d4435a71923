/*
 * Spacing levels for brick pairs, ordered from NotSpecified, the default value 0, up to Huge.
 */
namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator
{
    public enum BrickSpaceEnum
    {
        NotSpecified,
        None,
        Narrow,
        Medium,
        Extended,
        Wide,
        Huge
    }
}
