/*
 * Subtracts each later operand from the first in order. Example: 10, 3, 2 gives 5. Any null
 * operand gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Sub, ServiceBehaviour.NewInstance)]
public class Sub : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    return values.Any(v => !v.HasValue) ? null : values.Aggregate((a, b) => a - b);
  }
}
