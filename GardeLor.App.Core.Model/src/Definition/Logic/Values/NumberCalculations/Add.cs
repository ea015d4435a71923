/*
 * Adds all operands. Any null operand makes the result null; an empty array sums to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Add, ServiceBehaviour.NewInstance)]
public class Add : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    return !values.Any(v => !v.HasValue) ? values.Sum() : null;
  }
}
