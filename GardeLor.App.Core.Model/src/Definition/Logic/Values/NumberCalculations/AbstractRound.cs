/*
 * Implements shared rounding for the round operations. Values[0] is the number and an optional
 * values[1] is either a multiple or a count of decimals. Subclasses pass the rounding function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

public abstract class AbstractRound : INumberCalculation
{
  /// <summary>
  /// Rounds to a multiple. Example: 17 with multiple 5 gives 17/5 = 3.4, which rounds to 3, times 5
  /// is 15. An infinite or near-zero multiple yields 0.
  /// </summary>
  protected static double? MRoundWithPrecision(
    double?[] values,
    Func<double, double> mathOp)
  {
    double? value = values.First();
    if (!value.HasValue)
      return null;
    // FirstOrDefault cannot tell a missing second value from an explicit null, so Any decides:
    // missing means 1, and null means the result is null.
    double? multiple = values.Skip(1).FirstOrDefault();
    if (!values.Skip(1).Any())
      multiple = 1.0;
    if (!multiple.HasValue)
      return null;
    if (double.IsInfinity(multiple.Value))
      return 0.0;
    if (multiple.Value.IsAlmostZero())
      return 0.0;
    return mathOp(value.Value / multiple.Value) * multiple.Value;
  }

  /// <summary>
  /// Rounds to decimals. Example: 3.14159 with 2 decimals scales to 314.159, rounds to 314, then
  /// gives 3.14; with -2 decimals, 1234 becomes 12.34, then 12, then 1200.
  /// </summary>
  protected static double? RoundWithPrecision(double?[] values, Func<double, double> mathOp)
  {
    double? value = values.First();
    if (!value.HasValue)
      return null;
    double? decimals = values.Skip(1).FirstOrDefault();
    if (!values.Skip(1).Any())
      decimals = 0.0;
    if (!decimals.HasValue)
      return null;
    if (decimals.Value == double.PositiveInfinity)
      return value;
    if (decimals.Value == double.NegativeInfinity)
      return 0.0;
    // Fractional decimals are floored, so 2.7 acts as 2.
    double factor = Math.Pow(10.0, Math.Floor(decimals.Value));
    return mathOp(value.Value * factor) / factor;
  }

  public abstract double? Calculate(double?[] values);
}
