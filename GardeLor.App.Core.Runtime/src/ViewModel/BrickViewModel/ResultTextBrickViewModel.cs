/*
 * Shows, read-only, a text produced by the module's Calculation. It falls back to a no-result text
 * when the value fails the IsNullOrEmpty check, and its data-binding flags follow the
 * calculation's availability.
 */
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "ResultText", ServiceBehaviour.NewInstance)]
    public sealed class ResultTextBrickViewModel : AbstractBrickViewModel<
        ResultTextBrickModule,
        ResultTextBrick>, IResultBrickViewModel
    {
        public ResultTextBrickViewModel(ResultTextBrickModule brickModule)
            : base(brickModule)
        {
            // Set before UnsetVirgin so the base sees the explicit flag during that call.
            isChangeVirginExplicit = true;
            UnsetVirgin();
        }

        /// <summary>
        /// String.ToString with a format provider returns the string itself, so the calculated text
        /// is shown unchanged.
        /// </summary>
        public string Value =>
            HasValue
                ? CalculationValue.ToString(CultureInfo.CurrentUICulture)
                : AppResources.Brick_ResultBrick_NoResultText;

        /// <summary>
        /// The attribute tells the compiler that CalculationValue is non-null whenever this is
        /// true, which lets Value call ToString on it.
        /// </summary>
        [MemberNotNullWhen(true, nameof(CalculationValue))]
        public bool HasValue => !CalculationValue.IsNullOrEmpty();

        private string CalculationValue => BrickModule.Calculation.Value;

        /// <inheritdoc />
        public override bool IsCalculationActive => BrickModule.Calculation.IsActive;

        public override bool HasCalculation => BrickModule.Calculation.IsAvailable;

        public override bool HasDataBinding => HasCalculation;

        public override string CalculationHintText => AppResources.DataBindingInfoView_InfoLabel_Text_Not_Editable;
    }
}
