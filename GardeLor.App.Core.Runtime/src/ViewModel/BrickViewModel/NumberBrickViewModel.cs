/*
 * View model for a number brick whose value can be typed or calculated. What the user sees and
 * edits is the module's DisplayValue; when it is empty, the binding shows a no-result message
 * instead. When editing ends, the module re-reads its data field and the display value is
 * refreshed, unless a calculation is active or the module is invalid. Untouched state is cleared
 * explicitly: in the constructor when a value already exists, or on a later read once a calculated
 * value appears.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Acr.UserDialogs;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Services.BrickModules.NumberBrick;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "Number")]
    public sealed class NumberBrickViewModel : AbstractCalculableBrickViewModel<NumberBrickModule, NumberBrick, double?>
    {       
        public NumberBrickViewModel(NumberBrickModule brickModule, IUserDialogs userDialogs) : base(brickModule, userDialogs)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            isChangeVirginExplicit = true;

            if (string.IsNullOrEmpty(BrickModule.DisplayValue))
            {
                return;
            }

            UnsetVirgin();
        }
        
        /// <summary>
        /// Every number type other than Integer gets the decimal hint.
        /// </summary>
        public override string HeaderHint => NumberType != NumberTypeEnum.Integer ? AppResources.NumberBrick_TypeHint_Decimal :
            AppResources.NumberBrick_TypeHint_Integer;

        public override string DataBindingValue => HasValue ? DisplayValue : AppResources.Brick_ResultBrick_NoResultText;

        public override MvvmCross.Commands.IMvxCommand DeactivateCalculationCommand
        {
            get { return deactivateCalculationCommand ?? (deactivateCalculationCommand = new MvvmCross.Commands.MvxCommand(BrickModule.DeactivateCalculation)); }
        }

        public string DisplayValue
        {
            get
            {
                // Reading the value has a side effect: the first read after a calculated value
                // exists clears the untouched state.
                if (IsVirgin && IsCalculationActive && BrickModule.CalculatedValueAsString != null)
                {
                    UnsetVirgin();
                }

                return BrickModule.DisplayValue;
            }
            set { BrickModule.DisplayValue = value; }
        }

        [DependsOn(nameof(DisplayValue))]
        [MemberNotNullWhen(true, nameof(DisplayValue))]
        public override bool HasValue => !DisplayValue.IsNullOrEmpty();

        protected override void UserEditingEnded()
        {
            base.UserEditingEnded();

            CorrectDisplayValue();
        }

        public NumberTypeEnum NumberType => Brick.NumberType;

        private void CorrectDisplayValue()
        {
            // Calculated values are left as the calculation produced them.
            if (IsCalculationActive)
            {
                return;
            }

            // Invalid input is left as typed so the user can correct it.
            if (!IsModuleValid)
            {
                return;
            }

            BrickModule.CheckAndReadDataField();
            // Raised because re-reading the data field may change the text the module reports.
            RaisePropertyChanged(() => DisplayValue);
        }
    }
}
