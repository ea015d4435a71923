/*
 * Text layout styles with fixed numbers. GroupLabel is zero, so it is the default value.
 */
namespace GardeLor.App.Core.Model.Definition
{
    public enum TextLayoutEnum
    {
        GroupLabel = 0,
        Normal = 1,
        Information = 2,
        Highlighted = 3
    }
}
