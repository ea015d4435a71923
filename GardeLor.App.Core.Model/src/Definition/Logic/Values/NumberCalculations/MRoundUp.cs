using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof (INumberCalculation), (object) NumberCalculation.OperationEnum.MRoundUp, ServiceBehaviour.NewInstance)]
public class MRoundUp : AbstractRound
{
  public override double? Calculate(double?[] values)
  {
    // Ceils toward positive infinity; 7 with multiple 5 gives 10.
    return AbstractRound.MRoundWithPrecision(values, new Func<double, double>(Math.Ceiling));
  }
}
