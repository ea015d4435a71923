/*
 * Holds a NodaTime Period computed by a Calculation that is built from the brick's ValueSource.
 * UpdateDataField validates, then stores either the calculated period or null. In the null case
 * the calculated period is kept in FaultyValue when data-critical errors are present. The class
 * does not override CreateNewValidator, so it uses the validator the base class provides.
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
using NodaTime;

using Brick = GardeLor.App.Core.Model.Definition.ResultPeriodBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    [DebuggerDisplay("{Brick.BrickId} - {Brick.Label} : {DataField.Value}")]
    [Service(typeof(IBrickModule), "ResultPeriod")]
    public class ResultPeriodBrickModule : AbstractBrickModule<Brick, PeriodDataField>, IValueRetriever<Period>, ICalculatable<Period>
    {
        public ResultPeriodBrickModule(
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

            // Built and initialised from the definition's value source in the constructor, so
            // Calculation is never null afterwards.
            this.Calculation = calculationFactory.Create<Period>(this);
            this.Calculation.Init(brick.ValueSource);
        }

        public Calculation<Period> Calculation { get; }

        public void UpdateDataField()
        {
            // Validate runs before ErrorList is read to choose between storing the value and
            // storing it as faulty.
            this.Validate();
            // An existing field, with its Meta, is reused; a new PeriodDataField is created only
            // when none exists.
            var datafield = this.DataField ?? new PeriodDataField(this.BrickId);

            if (this.ErrorList.HasDataCriticErrors())
            {
                // The period is kept only as FaultyValue, so readers of Value see no result while
                // errors stand.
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

        /// <summary>
        /// A brick marked HideFromUser stays hidden even if the base rules would show it.
        /// </summary>
        public override bool IsVisible => base.IsVisible && !this.Brick.HideFromUser;

        /// <summary>
        /// Period is a reference type here, so empty means the stored field holds no Period,
        /// including when there is no field at all.
        /// </summary>
        public override bool IsValueEmpty => ((IValueRetriever<Period>)this).GetValue() == null;

        Period IValueRetriever<Period>.GetValue()
        {
            return this.DataField?.Value;
        }
    }
}
