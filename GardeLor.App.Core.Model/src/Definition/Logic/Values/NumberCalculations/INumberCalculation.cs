/*
 * Combines an array of nullable numbers into one nullable result.
 */
namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations
{
    public interface INumberCalculation
    {
        double? Calculate(double?[] values);
    }
}
