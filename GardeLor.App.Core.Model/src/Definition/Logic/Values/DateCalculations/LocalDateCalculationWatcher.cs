using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Values.DateCalculations;

/// <summary>
/// Watches a date calculation and exposes its Period result. Init looks up the IDateCalculation for
/// the definition's Op, builds one AnyDateTime child watcher per operand and subscribes to each
/// child. It then computes the first value. After that, any child change recomputes the result from
/// all the children, and ValueChanged fires only when the Period differs.
/// </summary>
public class LocalDateCalculationWatcher : IValueWatcher<Period>, IValueWatcher
{
  private readonly ILogicFactory logicFactory;
  /// <summary>
  /// Maps each operation to its implementation, and Init throws for any Op that is missing here.
  /// </summary>
  private readonly IReadOnlyDictionary<LocalDateCalculation.OperationEnum, IDateCalculation> calculations;
  private Period value;
  private List<IValueWatcher<AnyDateTime>> watchers;
  private IDateCalculation calculation;

  public LocalDateCalculationWatcher(
    ILogicFactory logicFactory,
    IReadOnlyDictionary<LocalDateCalculation.OperationEnum, IDateCalculation> calculations)
  {
    this.logicFactory = logicFactory.EnsureArgumentNotNullAndReturn();
    this.calculations = calculations.EnsureArgumentNotNullAndReturn();
  }

  public event Action ValueChanged;

  public Period Value
  {
    get => this.value;
    private set
    {
      // Period equality compares each unit, so a change from 60 minutes to 1 hour still counts as
      // a change.
      if (Equals(this.value, value))
        return;
      this.value = value;
      ValueChanged?.Invoke();
    }
  }

  private Period CalcValue()
  {
    return EnsureNotNull.For(() => this.calculation).Calculate(EnsureNotNull.For(() => this.watchers));
  }

  private void ChildChanged() => this.Value = this.CalcValue();

  public void Init(ValueTypeBase valueType, IModule targetModule)
  {
    valueType.EnsureArgumentNotNull();
    targetModule.EnsureArgumentNotNull();
    // A definition of any other type fails this cast with InvalidCastException.
    LocalDateCalculation dateCalculation = (LocalDateCalculation) valueType;
    if (!this.calculations.ContainsKey(dateCalculation.Op))
      throw new InvalidOperationException($"unknown date calculation {dateCalculation.Op}");
    this.calculation = this.calculations[dateCalculation.Op];
    // ToList runs the Select at once, so every child watcher is created and subscribed before the
    // first CalcValue.
    this.watchers = EnsureNotNull.ForArgumentMember(() => dateCalculation.V, nameof(valueType)).Select(v =>
    {
      IValueWatcher<AnyDateTime> watcher = this.logicFactory.CreateValueWatcher<AnyDateTime>(v, targetModule);
      watcher.ValueChanged += this.ChildChanged;
      return watcher;
    }).ToList();
    this.Value = this.CalcValue();
  }
}
