using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof (INumberCalculation), (object) NumberCalculation.OperationEnum.Prod, ServiceBehaviour.NewInstance)]
public class Prod : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    // Lenient product: nulls count as 1 and only all-null input gives null; e.g. 2, null, 3 gives
    // 6.
    return ((IEnumerable<double?>) values).All<double?>((Func<double?, bool>) (v => !v.HasValue)) ? new double?() : new double?(((IEnumerable<double?>) values).Select<double?, double>((Func<double?, double>) (x =>
    {
      double? nullable = x;
      return nullable ?? 1.0;
    })).Aggregate<double>((Func<double, double, double>) ((a, b) => a * b)));
  }
}
