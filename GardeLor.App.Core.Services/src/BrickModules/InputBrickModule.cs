/*
 * Wraps an input brick so its text can come from a calculation or from user input, and writes it
 * into a string data field. It is set up the same way as the email module, but the setter does not
 * trim. Empty text becomes null only when written to the data field. Caret and selection
 * properties are only stored here for the view.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.BrickModules.Calculation;
using GardeLor.App.Core.Services.Validators;
using System;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "Input", ServiceBehaviour.NewInstance)]
    public sealed class InputBrickModule : AbstractBrickModule<InputBrick, StringDataField>, IValueRetriever<string>, ICalculatable<string>
    {
        private string value;

        public InputBrickModule(InputBrick brick, IDataField dataField, IContainerModule parent, CalculationFactory calculationFactory)
            : base(brick, dataField, parent)
        {
            if (brick == null)
                throw new ArgumentNullException(nameof(brick));
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));
            if (calculationFactory == null)
                throw new ArgumentNullException(nameof(calculationFactory));

            var data = dataField as StringDataField;
            // A faulty value kept in metadata wins over the stored value, so rejected input comes
            // back on reload.
            value = data?.Meta.FaultyValue as string ?? data?.Value;

            Calculation = calculationFactory.Create<string>(this);
            Calculation.Init(brick.ValueSource);
        }

        public class Selection
        {
            public Selection(int start, int end)
            {
                Start = start;
                End = end;
            }

            public int End { get; set; }
            public int Start { get; set; }
        }

        public Selection CurrentSelection { get; set; }
        public int? CursorPosition { get; set; }

        public int? SelectionLength { get; set; }

        public string Value
        {
            get => Calculation.IsActive
                ? Calculation.Value
                : value;
            set
            {
                // No normalisation happens here, so "a " and "a" count as different values, and
                // both are stored.
                if (Value == value)
                {
                    return;
                }

                // Manual input turns the calculation off before the value is stored, so the edit
                // state becomes UserEdited.
                if (Calculation.IsActive)
                {
                    Calculation.IsActive = false;
                }

                this.value = value;
                UpdateDataField();
            }
        }

        public void UpdateDataField()
        {
            Validate();

            // Only the data field gets the normalised value: setting "" leaves the local value as
            // "" but stores null.
            var newValue = Value.EmptyAsNull();

            var dataField = DataField ?? new StringDataField(BrickId);

            // On a critical error the text is moved to FaultyValue and the data value is cleared.
            if (ErrorList.HasDataCriticErrors())
            {
                dataField.Value = null;
                dataField.Meta.FaultyValue = newValue;
            }
            else
            {
                dataField.Value = newValue;
                dataField.Meta.FaultyValue = null;
            }

            dataField.Meta.EditState = Calculation.IsActive
                ? Model.Data.MetaData.FieldMetaData.EditEnum.Calculated
                : Model.Data.MetaData.FieldMetaData.EditEnum.UserEdited;

            DataField = dataField;
        }

        string IValueRetriever<string>.GetValue() => DataField?.Value?.EmptyAsNull();

        public override bool IsValueEmpty => string.IsNullOrWhiteSpace(((IValueRetriever<string>)this).GetValue());

        public Calculation<string> Calculation { get; }

        /// <summary>
        /// Goes through the setter, so it also turns an active calculation off and writes null to
        /// the data field.
        /// </summary>
        public void Reset() => Value = string.Empty;

        protected override IModuleValidator CreateNewValidator() => new InputBrickModuleValidator(this);

        public void DeactivateCalculation()
        {
            Calculation.IsActive = false;
            // Unlike the email module, the calculated value is copied without trimming.
            value = Calculation.Value;
            UpdateDataField();
        }
    }
}
