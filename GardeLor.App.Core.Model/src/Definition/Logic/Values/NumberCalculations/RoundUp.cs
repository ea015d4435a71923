/*
 * Rounds up after scaling. Example: 1.21 with 1 decimal scales to 12.1, ceils to 13, then gives
 * 1.3.
 */
using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.RoundUp, ServiceBehaviour.NewInstance)]
public class RoundUp : AbstractRound
{
  public override double? Calculate(double?[] values)
  {
    return RoundWithPrecision(values, Math.Ceiling);
  }
}
