/*
 * Floors to a multiple, toward negative infinity. Example: -7 with multiple 5 gives -1.4, which
 * floors to -2, so -10.
 */
using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.NumberCalculations;

[Service(typeof(INumberCalculation), NumberCalculation.OperationEnum.MRoundDown, ServiceBehaviour.NewInstance)]
public class MRoundDown : AbstractRound
{
  public override double? Calculate(double?[] values)
  {
    return MRoundWithPrecision(values, Math.Floor);
  }
}
