/*
 * Sums operands with nulls skipped. Unlike Add, the result is null only when every operand is null
 * or the array is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Sum, ServiceBehaviour.NewInstance)]
public class Sum : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    return values.All(v => !v.HasValue) ? null : values.Sum();
  }
}
