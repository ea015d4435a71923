/*
 * Multiplies operands, treating each null as 1. Example: 2, null, 3 gives 6. Only all-null or
 * empty input gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Prod, ServiceBehaviour.NewInstance)]
public class Prod : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    return values.All(v => !v.HasValue) ? null : values.Select(x => x ?? 1.0).Aggregate((a, b) => a * b);
  }
}
