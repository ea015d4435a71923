/*
 * Divides the first operand by each later one in turn. Example: 100, 5, 2 gives 10. A null operand
 * gives null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Div, ServiceBehaviour.NewInstance)]
public class Div : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    if (values.Any(v => !v.HasValue))
      return null;
    List<double> list = values.OfType<double>().ToList();
    // Only divisors are checked, so a zero first operand still divides normally, while a near-zero
    // divisor gives NaN.
    return list.Skip(1).Any(v => v.IsAlmostZero()) ? double.NaN : list.Aggregate((a, b) => a / b);
  }
}
