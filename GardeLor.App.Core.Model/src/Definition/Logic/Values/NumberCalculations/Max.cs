/*
 * Returns the largest operand while skipping nulls. Enumerable.Max ranks NaN below every number,
 * so NaN is checked first and made to win.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Max, ServiceBehaviour.NewInstance)]
public class Max : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    return values.Any(v => v.HasValue && double.IsNaN(v.Value)) ? double.NaN : values.Max();
  }
}
