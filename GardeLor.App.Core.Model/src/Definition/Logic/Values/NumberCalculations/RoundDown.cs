/*
 * Rounds down after scaling. Example: -1.25 with 1 decimal scales to -12.5, floors to -13, then
 * gives -1.3.
 */
using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.RoundDown, ServiceBehaviour.NewInstance)]
public class RoundDown : AbstractRound
{
  public override double? Calculate(double?[] values)
  {
    return RoundWithPrecision(values, Math.Floor);
  }
}
