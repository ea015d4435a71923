using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof (INumberCalculation), (object) NumberCalculation.OperationEnum.Sum, ServiceBehaviour.NewInstance)]
public class Sum : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    // Lenient sum: nulls are skipped and only all-null input gives null, while Add returns null on
    // any null.
    return ((IEnumerable<double?>) values).All<double?>((Func<double?, bool>) (v => !v.HasValue)) ? new double?() : ((IEnumerable<double?>) values).Sum();
  }
}
