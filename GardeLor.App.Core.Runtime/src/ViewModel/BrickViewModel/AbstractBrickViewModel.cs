/*
 * Base view models for a single brick on a form. The non-generic class holds the validation
 * display state, and the generic subclass maps it onto a brick module and its brick. A brick
 * starts "virgin", which hides errors until the user ends editing, UnsetVirgin is called, or
 * IsValid is read while the module has a value. HasValidationErrors combines that flag with module
 * validity, and DependsOn attributes name the properties each one derives from. The generic class
 * listens to modules with validation and raises every property change on each module change.
 */
using System;
using System.ComponentModel;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public abstract class AbstractBrickViewModel : MvxViewModel, IHeaderBindingViewModel, IValidatedViewModel,
        INotifyPropertyChanged, IFooterBindingViewModel, IIdentifiedBrickViewModel, IBrickViewModel
    {
        protected AbstractBrickViewModel()
        {
            // One adapter per instance, created with this view model and exposed read-only.
            DependOnCollectionAdapter = new DependOnCollectionAdapter(this);
        }

        #region IBrickViewModel Members

        public DependOnCollectionAdapter DependOnCollectionAdapter { get; }

        /// <summary>
        /// Errors show only once the brick is no longer virgin. An invalid virgin brick gives
        /// false; the same brick after UnsetVirgin gives true.
        /// </summary>
        [DependsOn(nameof(IsValid))]
        [DependsOn(nameof(IsVirgin))]
        public virtual bool HasValidationErrors => !IsValid && !IsVirgin;

        public virtual string CalculationHintText => AppResources.DataBindingInfoView_InfoLabel_Text;

        public virtual bool IsVirgin
        {
            get => isVirgin;
            // Private setter: within this class the flag only goes from true to false, through
            // UnsetVirgin or the IsValid getter.
            private set
            {
                SetProperty(ref isVirgin, value);
            }
        }

        /// <summary>
        /// When a subclass sets this, IsValid stops clearing the virgin flag just because the
        /// module has a value, leaving it to explicit UnsetVirgin calls.
        /// </summary>
        protected bool isChangeVirginExplicit;
        protected bool isVirgin = true;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public MvxCommand UserEditingEndedCommand =>
            userEditingEndedCommand ?? (userEditingEndedCommand = new MvxCommand(UserEditingEnded));

        protected virtual void UserEditingEnded()
        {
            UnsetVirgin();
        }

        #endregion

        internal bool IsValid
        {
            // The getter has a side effect. If the module has a value and isChangeVirginExplicit
            // is false, IsVirgin is cleared and its change is raised. For example, a module whose
            // DataField is set makes HasValidationErrors equal to !IsModuleValid after the first
            // read.
            get
            {
                if (HasModuleValue && !isChangeVirginExplicit)
                {
                    IsVirgin = false;
                }

                return IsModuleValid;
            }
        }

        public virtual void UnsetVirgin()
        {
            IsVirgin = false;
        }

        #region IIdentifiedBrickViewModel Members

        public abstract string BrickId { get; }

        #endregion

        #region IModuleValueBindingViewModel Members

        public abstract bool HasModuleValue { get; }

        #endregion

        #region IValidatedViewModel Members

        [DependsOn(nameof(IsVirgin))]
        public abstract bool HasValidationErrorText { get; }

        public abstract bool HasCalculation { get; }

        #endregion

        #region ICalculatedViewModel Members

        public abstract bool HasDataBinding { get; }

        public abstract bool HasDefaultValue { get; }

        public abstract bool IsCalculationActive { get; }

        #endregion

        #region IHeaderBindingViewModel Members

        public abstract string Header { get; }

        public abstract string HeaderHint { get; }

        #endregion

        #region IValidatedViewModel Members

        public abstract bool IsModuleValid { get; }
        public abstract bool IsRequired { get; }
        public abstract bool IsWithinVisibleGroup { get; }
        public abstract string ValidationErrorText { get; }

        #endregion

        private MvxCommand userEditingEndedCommand;
    }

    public abstract class AbstractBrickViewModel<TBrickModule, TBrick> : AbstractBrickViewModel
        where TBrickModule : AbstractBrickModule<TBrick>
        where TBrick : AbstractBrick
    {
        protected AbstractBrickViewModel(TBrickModule brickModule)
        {
            // Both the module and its Brick must be non-null, because Brick, Header and IsRequired
            // read BrickModule.Brick without checks.
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }
            if (brickModule.Brick == null)
            {
                throw new ArgumentNullException("Brick");
            }

            BrickModule = brickModule;

            // Only modules implementing IBrickModuleWithValidation raise change notifications into
            // this view model; other modules never trigger a refresh from here.
            if (BrickModule is IBrickModuleWithValidation brickModuleWithValidation)
            {
                brickModuleWithValidation.BrickModuleChanged += BrickModuleOnChanged;
            }
        }

        internal TBrick Brick => BrickModule.Brick;

        public override string BrickId => BrickModule.BrickId;

        /// <summary>
        /// Modules without a data field always count as having a value; the others count only while
        /// DataField is non-null.
        /// </summary>
        public override bool HasModuleValue => !(BrickModule is IBrickModuleWithDataField brickModule) ||
                                               brickModule.DataField != null;

        /// <summary>
        /// True only when errors are visible and there is non-blank text to show.
        /// </summary>
        public override bool HasValidationErrorText => HasValidationErrors && !string.IsNullOrWhiteSpace(ValidationErrorText);

        public override string Header => Brick.Label;

        public override string HeaderHint => null;

        /// <summary>
        /// Modules without validation are always valid.
        /// </summary>
        public override bool IsModuleValid => !(BrickModule is IBrickModuleWithValidation brickModule) ||
                                              brickModule.IsValid;

        /// <summary>
        /// Only bricks implementing IRequirableBrick can be required.
        /// </summary>
        public override bool IsRequired => Brick is IRequirableBrick brick && brick.IsRequired;

        public override string ValidationErrorText
        {
            get
            {
                // Modules without validation have no error text, which also keeps
                // HasValidationErrorText false.
                if (!(BrickModule is IBrickModuleWithValidation brickModule))
                {
                    return string.Empty;
                }

                return brickModule.SingleErrorText();
            }
        }

        public override bool HasCalculation => false;

        public override bool IsCalculationActive => false;

        public override bool IsWithinVisibleGroup => BrickModule.IsWithinVisibleGroup;

        public override bool HasDataBinding => false;

        public override bool HasDefaultValue => false;

        #region Protected properties

        internal TBrickModule BrickModule { get; }

        #endregion

        /// <summary>
        /// Refreshes every bound property, since one module change can affect validity, error text
        /// and the virgin state.
        /// </summary>
        private void BrickModuleOnChanged()
        {
            RaiseAllPropertiesChanged();
        }
    }
}
