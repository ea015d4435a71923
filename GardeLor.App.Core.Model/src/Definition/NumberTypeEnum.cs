/*
 * Tells integer numbers from decimal ones. Integer is zero, so it is the default value.
 */
namespace GardeLor.App.Core.Model.Definition
{
    public enum NumberTypeEnum
    {
        Integer,
        Decimal
    }
}
