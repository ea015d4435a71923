using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof (INumberCalculation), (object) NumberCalculation.OperationEnum.Sub, ServiceBehaviour.NewInstance)]
public class Sub : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    // Subtracts left to right from the first value; any null gives null and an empty array makes
    // Aggregate throw.
    return ((IEnumerable<double?>) values).Any<double?>((Func<double?, bool>) (v => !v.HasValue)) ? new double?() : ((IEnumerable<double?>) values).Aggregate<double?>((Func<double?, double?, double?>) ((a, b) =>
    {
      double? nullable1 = a;
      double? nullable2 = b;
      return !(nullable1.HasValue & nullable2.HasValue) ? new double?() : new double?(nullable1.GetValueOrDefault() - nullable2.GetValueOrDefault());
    }));
  }
}
