/*
 * Multiplies operands left to right. Any null operand gives null, and an empty array makes
 * Aggregate throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Mul, ServiceBehaviour.NewInstance)]
public class Mul : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    return values.Any(v => !v.HasValue) ? null : values.Aggregate((a, b) => a * b);
  }
}
