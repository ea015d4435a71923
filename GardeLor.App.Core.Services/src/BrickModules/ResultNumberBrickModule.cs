/*
 * Holds a number computed by a Calculation that is built from the brick's ValueSource.
 * UpdateDataField validates, then writes the calculated value into the data field. If validation
 * found data-critical errors, the field's value is set to null and the calculated number is kept
 * in FaultyValue instead. The value the module reports, and its emptiness, come from the stored
 * field, not from the calculation.
 */
using System;
using System.Diagnostics;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.BrickModules.Calculation;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared.IoC;

using Brick = GardeLor.App.Core.Model.Definition.ResultNumberBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    [DebuggerDisplay("{Brick.BrickId} - {Brick.Label} : {DataField.Value}")]
    [Service(typeof(IBrickModule), "ResultNumber")]
    public class ResultNumberBrickModule : AbstractBrickModule<Brick, DoubleDataField>, IValueRetriever<double?>, ICalculatable<double?>
    {
        public ResultNumberBrickModule(
            Brick brick,
            IDataField dataField,
            IContainerModule parent,
            CalculationFactory calculationFactory)
            : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (calculationFactory == null)
            {
                throw new ArgumentNullException(nameof(calculationFactory));
            }

            // The calculation is created for this module and initialised from the definition's
            // value source before the module is used.
            this.Calculation = calculationFactory.Create<double?>(this);
            this.Calculation.Init(brick.ValueSource);
        }

        public Calculation<double?> Calculation { get; }

        public void UpdateDataField()
        {
            // Validate runs before ErrorList is read below.
            this.Validate();
            // An existing field is reused, which keeps its Meta; a new one is created only when
            // none exists.
            var datafield = this.DataField ?? new DoubleDataField(this.BrickId);

            if (this.ErrorList.HasDataCriticErrors())
            {
                // With critical errors the field holds no value, and FaultyValue keeps the
                // rejected number, e.g. Value null, FaultyValue 12.5.
                datafield.Value = null;
                datafield.Meta.FaultyValue = this.Calculation.Value;
            }
            else
            {
                datafield.Value = this.Calculation.Value;
                datafield.Meta.FaultyValue = null;
            }

            // Marked Calculated while the calculation is active, otherwise UserEdited.
            datafield.Meta.EditState = this.Calculation.IsActive ? FieldMetaData.EditEnum.Calculated : FieldMetaData.EditEnum.UserEdited;

            this.DataField = datafield;
        }

        /// <summary>
        /// Empty means the stored field has no value, so a faulty calculation with Value null
        /// counts as empty.
        /// </summary>
        public override bool IsValueEmpty => !((IValueRetriever<double?>)this).GetValue().HasValue;

        /// <summary>
        /// HideFromUser hides the brick even when the base rules would show it.
        /// </summary>
        public override bool IsVisible => base.IsVisible && !this.Brick.HideFromUser;

        double? IValueRetriever<double?>.GetValue()
        {
            return this.DataField?.Value;
        }

        protected override IModuleValidator CreateNewValidator()
        {
            return new ResultNumberBrickModuleValidator(this);
        }
    }
}
