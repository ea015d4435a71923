using Acr.UserDialogs;
using MvvmCross.Commands;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.Command;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    /// <summary>
    /// Class AbstractCalculableBrickViewModel.
    /// </summary>
    /// <typeparam name="TBrickModule">The type of the t brick module.</typeparam>
    /// <typeparam name="TBrick">The type of the t brick.</typeparam>
    /// <typeparam name="TCalculation">The type of the t calculation.</typeparam>
    public abstract class AbstractCalculableBrickViewModel<TBrickModule, TBrick, TCalculation> :
        AbstractBrickViewModel<TBrickModule, TBrick>, ICalculableBrickViewModel
        where TBrickModule : AbstractBrickModule<TBrick>, ICalculatable<TCalculation>
        where TBrick : AbstractBrick
    {
        private readonly IUserDialogs _userDialogs;
        private AsyncCommand? _activateCalculationCommand;
        protected MvxCommand? deactivateCalculationCommand;

        protected AbstractCalculableBrickViewModel(TBrickModule brickModule, IUserDialogs userDialogs) : base(brickModule)
        {
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Gets the data binding value.
        /// </summary>
        /// <value>The data binding value.</value>
        public abstract string? DataBindingValue { get; }

        /// <summary>
        /// Gets the deactivate calculation command.
        /// </summary>
        /// <value>The deactivate calculation command.</value>
        public abstract IMvxCommand DeactivateCalculationCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has value.
        /// </summary>
        /// <value><c>true</c> if this instance has value; otherwise, <c>false</c>.</value>
        public abstract bool HasValue { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is data binding active.
        /// </summary>
        /// <value><c>true</c> if this instance is data binding active; otherwise, <c>false</c>.</value>
        [DependsOn(nameof(IsCalculationActive))]
        public bool IsDataBindingActive => HasDataBinding && IsCalculationActive;

        /// <summary>
        /// Gets a value indicating whether this instance is data binding active and edited.
        /// </summary>
        /// <value><c>true</c> if this instance is data binding active and edited; otherwise, <c>false</c>.</value>
        [DependsOn(nameof(IsCalculationActive))]
        public bool IsDataBindingActiveAndEdited => HasDataBinding && !IsCalculationActive;

        /// <summary>
        /// Gets a value indicating whether this instance is default value set and active.
        /// </summary>
        /// <value><c>true</c> if this instance is default value set and active; otherwise, <c>false</c>.</value>
        [DependsOn(nameof(IsCalculationActive))]
        public bool IsDefaultValueSetAndActive => HasDefaultValue && IsCalculationActive;

        /// <summary>
        /// Gets a value indicating whether this instance is default value set and edited.
        /// </summary>
        /// <value><c>true</c> if this instance is default value set and edited; otherwise, <c>false</c>.</value>
        [DependsOn(nameof(IsCalculationActive))]
        public bool IsDefaultValueSetAndEdited => HasDefaultValue && !IsCalculationActive;

        /// <summary>
        /// A calculation is either a data binding or a default value, never both, so exactly one of
        /// these two is true whenever HasCalculation is true and neither is true otherwise.
        /// </summary>
        public override bool HasDataBinding => HasCalculation && !BrickModule.Calculation.IsDefaultValue;
        public override bool HasDefaultValue => HasCalculation && BrickModule.Calculation.IsDefaultValue;
        /// <summary>
        /// Built lazily on first access and then reused, so bindings always see the same command
        /// instance.
        /// </summary>
        public IMvxCommand? ActivateCalculationCommand => _activateCalculationCommand
                                                          ?? (_activateCalculationCommand =
                                                              new AsyncCommand(ActivateCalculationAsync));

        public override bool HasCalculation => BrickModule.Calculation.IsAvailable;
        public override bool IsCalculationActive => BrickModule.Calculation.IsActive;

        /// <summary>
        /// Turning the calculation back on replaces whatever the user typed, so the user must
        /// confirm first; declining leaves IsActive unchanged.
        /// </summary>
        private async Task ActivateCalculationAsync()
        {
            // The confirmation text matches the kind of calculation that will overwrite the value:
            // default value or data binding.
            var confirm = BrickModule.Calculation.IsDefaultValue
                ? Messages.ConfirmDefaultValueReset
                : Messages.ConfirmDataBindingReset;

            // ConfigureAwait(false) means the assignment below may run off the UI thread.
            if ((await _userDialogs.ConfirmAsync(confirm)
                .ConfigureAwait(false)))
            {
                // Only set after a positive confirmation; setting it is the whole reset.
                BrickModule.Calculation.IsActive = true;
            }
        }
    }
}
