using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof (INumberCalculation), (object) NumberCalculation.OperationEnum.Div, ServiceBehaviour.NewInstance)]
public class Div : INumberCalculation
{
  public double? Calculate(double?[] values)
  {
    // Any null operand makes the quotient null.
    if (((IEnumerable<double?>) values).Any<double?>((Func<double?, bool>) (v => !v.HasValue)))
      return new double?();
    List<double> list = ((IEnumerable) values).OfType<double>().ToList<double>();
    // Divides left to right, first by second then by the rest; a near-zero divisor after the first
    // gives NaN instead of infinity. An empty array makes Aggregate throw.
    return list.Skip<double>(1).Any<double>((Func<double, bool>) (v => v.IsAlmostZero())) ? new double?(double.NaN) : new double?(list.Aggregate<double>((Func<double, double, double>) ((a, b) => a / b)));
  }
}
