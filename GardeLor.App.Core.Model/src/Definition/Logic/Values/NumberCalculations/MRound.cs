/*
 * Rounds to the nearest multiple with midpoints away from zero. Example: 7.5 with multiple 5 gives
 * 1.5, which rounds to 2, so 10.
 */
using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.MRound, ServiceBehaviour.NewInstance)]
public class MRound : AbstractRound
{
  public override double? Calculate(double?[] values)
  {
    return MRoundWithPrecision(values, a => Math.Round(a, MidpointRounding.AwayFromZero));
  }
}
