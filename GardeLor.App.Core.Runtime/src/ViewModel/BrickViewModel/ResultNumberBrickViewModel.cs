/*
 * Shows, read-only, a number produced by the module's Calculation. It gives the number formatted
 * for the current UI culture, or a no-result text when no value exists, and all its data-binding
 * flags follow the calculation's availability.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "ResultNumber", ServiceBehaviour.NewInstance)]
    public sealed class ResultNumberBrickViewModel : AbstractBrickViewModel<
        ResultNumberBrickModule,
        ResultNumberBrick>, IResultBrickViewModel
    {
        public ResultNumberBrickViewModel(ResultNumberBrickModule brickModule)
            : base(brickModule)
        {
            // The flag is set before UnsetVirgin runs, so the base already sees it during that
            // call.
            isChangeVirginExplicit = true;
            UnsetVirgin();
        }

        /// <summary>
        /// Uses the default "G" format, so 1234.5 under a German UI culture shows as "1234,5".
        /// </summary>
        public string Value =>
            HasValue
                ? CalculationValue.Value.ToString(CultureInfo.CurrentUICulture)
                : AppResources.Brick_ResultBrick_NoResultText;

        /// <summary>
        /// Lets Value read CalculationValue.Value without a nullable warning once HasValue is true.
        /// </summary>
        [MemberNotNullWhen(true, nameof(CalculationValue))]
        public bool HasValue => CalculationValue.HasValue;

        private double? CalculationValue => BrickModule.Calculation.Value;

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
