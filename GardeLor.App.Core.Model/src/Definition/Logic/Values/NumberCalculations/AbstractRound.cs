using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

public abstract class AbstractRound : INumberCalculation
{
  /// <summary>
  /// Rounds the first value to a multiple of the second; e.g. 7 with multiple 5 gives round(1.4)*5
  /// = 5. A missing second value means multiple 1.
  /// </summary>
  protected static double? MRoundWithPrecision(
    double?[] values,
    Func<double, double> mathOp)
  {
    // First throws on an empty array, so callers must pass at least one value.
    double? nullable1 = values.First<double?>();
    if (!nullable1.HasValue)
      return new double?();
    double? nullable2 = ((IEnumerable<double?>) values).Skip<double?>(1).FirstOrDefault<double?>();
    if (!((IEnumerable<double?>) values).Skip<double?>(1).Any<double?>())
      nullable2 = new double?(1.0);
    // A second value present but null yields null, unlike an absent one.
    if (!nullable2.HasValue)
      return new double?();
    // An infinite or near-zero multiple would make the division meaningless, so both give 0.
    if (double.IsInfinity(nullable2.Value))
      return new double?(0.0);
    if (nullable2.Value.IsAlmostZero())
      return new double?(0.0);
    Func<double, double> func = mathOp;
    double? nullable4 = nullable1;
    double? nullable5 = nullable2;
    return new double?(func(nullable4.GetValueOrDefault() / nullable5.GetValueOrDefault()) * nullable2.Value);
  }

  /// <summary>
  /// Rounds the first value to the number of decimal places given by the second, floored to an
  /// integer; e.g. 3.14159 with 2 gives round(314.159)/100 = 3.14. Negative places round to tens,
  /// hundreds and so on.
  /// </summary>
  protected static double? RoundWithPrecision(double?[] values, Func<double, double> mathOp)
  {
    double? nullable1 = values.First<double?>();
    if (!nullable1.HasValue)
      return new double?();
    double? nullable2 = ((IEnumerable<double?>) values).Skip<double?>(1).FirstOrDefault<double?>();
    // Without a second value, rounding is to whole numbers.
    if (!((IEnumerable<double?>) values).Skip<double?>(1).Any<double?>())
      nullable2 = new double?(0.0);
    if (!nullable2.HasValue)
      return new double?();
    // Infinite decimal places leave the value unchanged; negative infinity collapses it to 0.
    if (nullable2.Value == double.PositiveInfinity)
      return nullable1;
    double? nullable3 = nullable2;
    double num = double.NegativeInfinity;
    if (nullable3.GetValueOrDefault() == num & nullable3.HasValue)
      return new double?(0.0);
    double num1 = Math.Pow(10.0, Math.Floor(nullable2.Value));
    Func<double, double> func = mathOp;
    double? nullable4 = nullable1;
    double num2 = num1;
    return new double?(func(nullable4.GetValueOrDefault() * num2) / num1);
  }

  public abstract double? Calculate(double?[] values);
}
