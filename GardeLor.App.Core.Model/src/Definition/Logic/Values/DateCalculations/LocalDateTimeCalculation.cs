using System.Collections.Generic;
using GardeLor.App.Core.Model.BrickModules;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations;

/// <summary>
/// Defines a local date-time calculation. The attribute binds the "localdatetimecalc" key to
/// LocalDateTimeCalculationWatcher, Op picks the operation, and V lists the operand value
/// definitions.
/// </summary>
[ValueTypeBase.Implementation("localdatetimecalc", typeof (LocalDateTimeCalculationWatcher))]
public class LocalDateTimeCalculation : ValueType
{
  public override string Type => "localdatetimecalc";

  public LocalDateTimeCalculation.OperationEnum Op { get; set; }

  public IList<ValueTypeBase> V { get; set; }

  public enum OperationEnum
  {
    Sub_Date,
  }
}
