/*
 * Holds text computed by a Calculation that is built from the brick's ValueSource. UpdateDataField
 * validates, then stores either the calculated text or, when data-critical errors are present,
 * null with the text kept as FaultyValue. The module's reported value comes from the stored field.
 * Text made only of whitespace counts as empty.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.BrickModules.Calculation;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

using Brick = GardeLor.App.Core.Model.Definition.ResultTextBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "ResultText")]
    public class ResultTextBrickModule : AbstractBrickModule<Brick, StringDataField>, IValueRetriever<string>, ICalculatable<string>
    {
        public ResultTextBrickModule(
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

            // The calculation is tied to this module and initialised from the brick definition's
            // value source.
            this.Calculation = calculationFactory.Create<string>(this);
            this.Calculation.Init(brick.ValueSource);
        }

        public Calculation<string> Calculation { get; }

        public void UpdateDataField()
        {
            // Validation runs before ErrorList is read to decide how the result is stored.
            this.Validate();
            // Reuses the current field and its Meta; a new StringDataField is built only when none
            // exists.
            var datafield = this.DataField ?? new StringDataField(this.BrickId);

            if (this.ErrorList.HasDataCriticErrors())
            {
                // With critical errors Value becomes null and the text moves to FaultyValue, e.g.
                // Value null, FaultyValue "abc".
                datafield.Value = null;
                datafield.Meta.FaultyValue = this.Calculation.Value;
            }
            else
            {
                datafield.Value = this.Calculation.Value;
                datafield.Meta.FaultyValue = null;
            }

            // Calculated only while the calculation is active; otherwise UserEdited.
            datafield.Meta.EditState = this.Calculation.IsActive ? FieldMetaData.EditEnum.Calculated : FieldMetaData.EditEnum.UserEdited;

            this.DataField = datafield;
        }

        string IValueRetriever<string>.GetValue()
        {
            return this.DataField?.Value;
        }

        /// <summary>
        /// HideFromUser hides the brick even when the base rules would show it.
        /// </summary>
        public override bool IsVisible => base.IsVisible && !this.Brick.HideFromUser;

        /// <summary>
        /// Whitespace counts as empty: a stored value of "   " makes IsValueEmpty true, just as
        /// null does.
        /// </summary>
        public override bool IsValueEmpty => ((IValueRetriever<string>)this).GetValue().IsNullOrWhiteSpace();
    }
}
