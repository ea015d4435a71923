/*
 * Decides whether a brick is active from a nullable boolean condition watcher. The watcher's
 * current value picks either TrueAction or FalseAction of the IsActiveProperty, and that action
 * maps to active or inactive. The rule recalculates once during construction and again on every
 * ValueChanged of the watcher. IsActiveChanged fires only when the resulting flag actually flips.
 */
using System;
using JetBrains.Annotations;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;


namespace GardeLor.App.Core.Model.BrickModules
{
    public class BrickIsActiveRule 
    {
        readonly IsActiveProperty brickIsActive;
        readonly IValueWatcher<bool?> conditionWatcher;
        bool isActive;

        public event Action IsActiveChanged;


        public BrickIsActiveRule([NotNull] IsActiveProperty brickIsActive, [ NotNull ] IValueWatcher<bool?> conditionWatcher)
        {
            if( brickIsActive == null ) throw new ArgumentNullException(nameof(brickIsActive));
            if( conditionWatcher == null ) throw new ArgumentNullException(nameof(conditionWatcher));

            this.brickIsActive = brickIsActive;
            this.conditionWatcher = conditionWatcher;
            // The handler is attached before the first calculation, so no watcher change can slip
            // between the initial evaluation and the subscription.
            this.conditionWatcher.ValueChanged += this.CalcIsActive;

            // The initial evaluation cannot reach any IsActiveChanged subscriber, since none can
            // exist yet; it only sets the starting state from the default false.
            this.CalcIsActive();
        }



        public bool IsActive { 
            get {
                return this.isActive;
            }
            private set {
                // Repeated equal results are swallowed here, so listeners see only real
                // transitions.
                if( this.isActive == value ) 
                    return;
                
                this.isActive = value;
                this.IsActiveChanged?.Invoke();
            }
        }
            

        void CalcIsActive()
        {
            bool visible;
            // A null watcher value counts as false. For example, null or false selects
            // FalseAction, and only true selects TrueAction.
            switch( this.conditionWatcher.Value ?? false ?  this.brickIsActive.TrueAction : this.brickIsActive.FalseAction ) {
                case IsActiveProperty.Enum.Active:
                    visible = true;
                    break;

                
                case IsActiveProperty.Enum.Inactive:
                    visible = false;
                    break;

                
                default:
                    // This throw escapes from the constructor or from the watcher's ValueChanged
                    // notification, whichever triggered the calculation.
                    throw new InvalidOperationException("unknown visibility action result");
            }

            this.IsActive = visible; 
        }
    }
}
