/*
 * Returns the smallest operand with Enumerable.Min, which skips nulls, returns null for none, and
 * ranks NaN lowest.
 */
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Min, ServiceBehaviour.NewInstance)]
public class Min : INumberCalculation
{
  public double? Calculate(double?[] values) => values.Min();
}
