/*
 * Links a brick module to a formula-driven value watcher and decides whether the watcher's results
 * are written into the module's data field. Init builds the watcher from the property's formula
 * through the logic factory and subscribes to its change event. It switches the calculation on
 * only when the module has no data field or its field is marked Calculated. While the calculation
 * is active, each watcher change and each change of IsActive calls the module's UpdateDataField.
 * Without a formula no watcher exists, so Value is the default and IsActive cannot be switched on.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;

namespace GardeLor.App.Core.Services.BrickModules.Calculation
{
    public class Calculation<T>
    {
        private readonly ICalculatable<T> brickModule;
        private readonly ILogicFactory logicFactory;
        private IValueWatcher<T> valueWatcher;
        private bool isActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="Calculation"/> class.
        /// </summary>
        /// <param name="brickModule">The brick module.</param>
        /// <param name="logicFactory">The logic factory.</param>
        /// <exception cref="System.ArgumentNullException">
        /// brickModule
        /// or
        /// logicFactory.
        /// </exception>
        public Calculation(ICalculatable<T> brickModule, ILogicFactory logicFactory)
        {
            if (brickModule == null)
            {
                throw new System.ArgumentNullException(nameof (brickModule));
            }

            if (logicFactory == null)
            {
                throw new System.ArgumentNullException(nameof (logicFactory));
            }

            this.brickModule = brickModule;
            this.logicFactory = logicFactory;
        }

        public T Value => this.valueWatcher != null ? valueWatcher.Value : default;

        public bool IsAvailable => this.valueWatcher != null;

        public bool IsActive
        {
            get => this.isActive;
            set
            {
                // Setting IsActive before Init, or after an Init that found no formula, is
                // silently ignored and IsActive stays false.
                if (!IsAvailable)
                {
                    return;
                }

                this.isActive = value;
                ValueWatcherOnValueChanged();
            }
        }

        /// <summary>
        /// True only for the two watcher types tested here, and false when no watcher exists.
        /// </summary>
        public bool IsDefaultValue => this.valueWatcher is StringValueWatcher || this.valueWatcher is NumberValueWatcher;

        public void Init(CalculationProperty calculationProperty)
        {
            // A missing property or formula leaves the watcher null, so IsAvailable stays false
            // and the module keeps its own value.
            if (calculationProperty?.ValueFormula == null)
            {
                return;
            }

            this.valueWatcher = logicFactory.CreateValueWatcher<T>(calculationProperty.ValueFormula, brickModule);
            this.valueWatcher.ValueChanged += ValueWatcherOnValueChanged;
            this.IsActive = this.brickModule.DataField == null || this.brickModule.DataField.Meta.EditState == Model.Data.MetaData.FieldMetaData.EditEnum.Calculated;
            ValueWatcherOnValueChanged();
        }

        private void ValueWatcherOnValueChanged()
        {
            if (IsActive)
            {
                brickModule.UpdateDataField();
            }
        }
    }
}
