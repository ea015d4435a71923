/*
 * Binds an email brick whose value may be calculated. Value reads and writes the module directly,
 * HasValue is true for a non-empty string, and DataBindingValue shows either the value or a
 * localized no-result text. UnsetVirgin is called at construction when the module already holds a
 * value. Otherwise it is called on the first Value read that finds the brick virgin with an active
 * calculation that has a result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Acr.UserDialogs;
using MvvmCross.Commands;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

[Service(typeof(IIdentifiedBrickViewModel), "Mail")]
public sealed class EmailBrickViewModel : AbstractCalculableBrickViewModel<EmailBrickModule, EmailBrick, string?>
{
    public EmailBrickViewModel(EmailBrickModule brickModule, IUserDialogs userDialogs) : base(brickModule, userDialogs)
    {
        if (brickModule == null) throw new ArgumentNullException(nameof(brickModule));
        if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));

        isChangeVirginExplicit = true;
        if (BrickModule.Value == null)
            return;

        UnsetVirgin();
    }

    public override string DataBindingValue => HasValue ? Value! : AppResources.Brick_ResultBrick_NoResultText;

    /// <summary>
    /// The command is created once, stored in the inherited field and reused on later reads.
    /// </summary>
    public override IMvxCommand DeactivateCalculationCommand => deactivateCalculationCommand ?? (deactivateCalculationCommand = new MvxCommand(BrickModule.DeactivateCalculation));

    [MemberNotNullWhen(true, nameof(Value))]
    public override bool HasValue => !Value.IsNullOrEmpty();

    public string? Value
    {
        get
        {
            if (IsVirgin && IsCalculationActive && this.BrickModule.Calculation.Value != null)
                UnsetVirgin();
            return BrickModule.Value;
        }
        set => BrickModule.Value = value;
    }
}
