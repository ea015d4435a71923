/*
 * Shows, read-only, a NodaTime Period computed by the module's Calculation. It gives a normalized,
 * human-readable period or a no-result text, and its data-binding flags follow the calculation's
 * availability.
 */
using System.Diagnostics.CodeAnalysis;
using NodaTime;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "ResultPeriod", ServiceBehaviour.NewInstance)]
    public sealed class ResultPeriodBrickViewModel : AbstractBrickViewModel<
        ResultPeriodBrickModule,
        ResultPeriodBrick>, IResultBrickViewModel
    {
        public ResultPeriodBrickViewModel(ResultPeriodBrickModule brickModule)
            : base(brickModule)
        {
            // Set before UnsetVirgin so the base sees the explicit flag during that call.
            isChangeVirginExplicit = true;
            UnsetVirgin();
        }

        /// <summary>
        /// Normalize folds time units before formatting, so 90 minutes becomes 1 hour 30 minutes.
        /// </summary>
        public string Value =>
            HasValue
                ? CalculationValue.Normalize().AsHumanReadableString()
                : AppResources.Brick_ResultBrick_NoResultText;

        /// <summary>
        /// A null Period means no result; the attribute lets Value dereference it without a
        /// warning.
        /// </summary>
        [MemberNotNullWhen(true, nameof(CalculationValue))]
        public bool HasValue => CalculationValue != null;

        private Period? CalculationValue => BrickModule.Calculation.Value;

        /// <inheritdoc />
        public override bool IsCalculationActive => BrickModule.Calculation.IsActive;

        public override bool HasCalculation => BrickModule.Calculation.IsAvailable;

        /// <summary>
        /// Counts as data-bound exactly when a calculation is available.
        /// </summary>
        public override bool HasDataBinding => HasCalculation;

        public override string CalculationHintText => AppResources.DataBindingInfoView_InfoLabel_Text_Not_Editable;
    }
}
