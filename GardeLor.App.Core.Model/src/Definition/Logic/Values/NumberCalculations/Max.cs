using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof (INumberCalculation), (object) NumberCalculation.OperationEnum.Max, ServiceBehaviour.NewInstance)]
public class Max : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    // NaN is checked first because Max on nullable doubles does not return NaN when one is
    // present; nulls are otherwise ignored.
    return ((IEnumerable<double?>) values).Any<double?>((Func<double?, bool>) (v =>
    {
      double? nullable = v;
      return nullable.HasValue && double.IsNaN(nullable.GetValueOrDefault());
    })) ? new double?(double.NaN) : ((IEnumerable<double?>) values).Max();
  }
}
