/*
 * Rounds to decimals with midpoints away from zero, so 2.5 with no decimals gives 3 rather than
 * banker's 2.
 */
using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.Round, ServiceBehaviour.NewInstance)]
public class Round : AbstractRound
{
  public override double? Calculate(double?[] values)
  {
    return RoundWithPrecision(values, a => Math.Round(a, MidpointRounding.AwayFromZero));
  }
}
