/*
 * Ceils to a multiple, toward positive infinity. Example: 11 with multiple 5 gives 2.2, which
 * ceils to 3, so 15.
 */
using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.MRoundUp, ServiceBehaviour.NewInstance)]
public class MRoundUp : AbstractRound
{
  public override double? Calculate(double?[] values)
  {
    return MRoundWithPrecision(values, Math.Ceiling);
  }
}
