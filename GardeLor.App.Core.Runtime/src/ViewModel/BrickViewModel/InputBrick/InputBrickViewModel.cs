/*
 * Inline view model for an input brick, registered under the name "Input" so the factory resolves
 * it for bricks of that type. Text, cursor and selection pass straight through to the brick
 * module. The virgin state from the base class is cleared here at three points: when the module
 * already holds a value at construction, when an active calculation has produced a value and Value
 * is read, and after the full-screen editor has been opened.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.InputBrick
{
  [Service(typeof(IIdentifiedBrickViewModel), "Input")]
  public sealed class InputBrickViewModel : AbstractCalculableBrickViewModel<global::GardeLor.App.Core.Services.BrickModules.InputBrickModule, Model.Definition.InputBrick, string>
  {
    private readonly IMvxNavigationService navigationService;

    private AsyncCommand openFullScreenCommand;

    public InputBrickViewModel(global::GardeLor.App.Core.Services.BrickModules.InputBrickModule brickModule, IUserDialogs userDialogs, IMvxNavigationService navigationService)
        : base(brickModule, userDialogs)
    {
      if (brickModule == null)
        throw new ArgumentNullException(nameof(brickModule));

      if (userDialogs == null)
        throw new ArgumentNullException(nameof(userDialogs));

      this.navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));

      isChangeVirginExplicit = true;

      // Only null keeps the brick virgin; an existing empty string still clears the state.
      if (BrickModule.Value == null)
        return;

      UnsetVirgin();
    }

    public bool AllowLineBreaks => Brick.LineBreakMode == Model.Definition.InputBrick.LineBreakModeEnum.AllowLineBreaks;

    public InputBrickModule.Selection CurrentSelection
    {
      get => BrickModule.CurrentSelection;
      set => BrickModule.CurrentSelection = value;
    }

    public int? CursorPosition
    {
      get => BrickModule.CursorPosition;
      set => BrickModule.CursorPosition = value;
    }

    /// <summary>
    /// A null or empty value shows the localized no-result text instead of an empty field.
    /// </summary>
    public override string DataBindingValue => !HasValue ?
        AppResources.Brick_ResultBrick_NoResultText :
        Value;

    public override IMvxCommand DeactivateCalculationCommand => deactivateCalculationCommand ?? (deactivateCalculationCommand = new MvxCommand(BrickModule.DeactivateCalculation));

    [DependsOn(nameof(Value))]
    [MemberNotNullWhen(true, nameof(Value))]
    public override bool HasValue => !Value.IsNullOrEmpty();

    public int MaxCharLength => Brick.MaxCharLength ?? 0;

    public AsyncCommand OpenFullScreenCommand => openFullScreenCommand ?? (openFullScreenCommand = new AsyncCommand(OpenInputBrickFullScreenAsync));

    public string Placeholder => Brick.Placeholder;

    public int? SelectionLength
    {
      get => BrickModule.SelectionLength;
      set => BrickModule.SelectionLength = value;
    }

    public string Value
    {
      get
      {
        // The getter has a side effect: reading Value while the brick is still virgin, calculation
        // is active and the calculation holds a non-null value clears the virgin state before the
        // text is returned.
        if (IsVirgin && IsCalculationActive && BrickModule.Calculation.Value != null)
          UnsetVirgin();

        return BrickModule.Value;
      }
      set => BrickModule.Value = value;
    }

    private async Task OpenInputBrickFullScreenAsync()
    {
      await navigationService.Navigate<InputBrickFullScreenViewModel, Model.BrickModules.ModuleDescriptor.BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
      // Runs once the navigation call has completed, so the brick leaves its virgin state even if
      // nothing was typed in the full-screen editor.
      UnsetVirgin();
    }
  }
}
