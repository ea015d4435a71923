/*
 * Wraps an email brick so its value can come either from a calculation or from user input, and
 * writes it into a string data field. The constructor restores the last value, preferring a faulty
 * value kept in metadata, then creates the calculation with this module as its value retriever and
 * initialises it from the brick's value source. The Value setter normalises the input, turns an
 * active calculation off and calls UpdateDataField. UpdateDataField validates first and then
 * chooses where the value goes, so validation must run before the error list is read.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.BrickModules.Calculation;
using GardeLor.App.Core.Services.Validators;
using MvvmCross.Base;
using Newtonsoft.Json;
using System;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "Mail", ServiceBehaviour.NewInstance)]
    public class EmailBrickModule : AbstractBrickModule<EmailBrick, StringDataField>, ISingleValueBrickModules<string>, IValueRetriever<string>, ICalculatable<string>
    {
        private string value;

        public EmailBrickModule(EmailBrick brick, IDataField dataField, IContainerModule parent, CalculationFactory calculationFactory)
            : base(brick, dataField, parent)
        {
            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent is null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (calculationFactory == null)
            {
                throw new ArgumentNullException(nameof(calculationFactory));
            }

            var data = dataField as StringDataField;
            // A value that failed critical validation is kept only in FaultyValue, so it is
            // checked first to bring back what the user last typed.
            value = data?.Meta.FaultyValue as string ?? data?.Value;

            Calculation = calculationFactory.Create<string>(this);
            Calculation.Init(brick.ValueSource);
        }
        protected override IModuleValidator CreateNewValidator() => new EmailBrickModuleValidator(this);

        string IValueRetriever<string>.GetValue()
        {
            // This reads the stored data field, not the local value, so text held only as
            // FaultyValue is treated as empty here and in IsValueEmpty.
            var value = DataField?.Value;
            return value?.EmptyAsNull();
        }
        public string Value
        {
            get =>
                Calculation.IsActive
                    ? Calculation.Value
                    : value;
            set
            {
                value = value.EmptyAsNull();
                value = value?.Trim();

                if (Value == value)
                {
                    return;
                }

                // Manual input takes over from the calculation, so UpdateDataField records it as
                // UserEdited.
                if (Calculation.IsActive)
                {
                    Calculation.IsActive = false;
                }

                this.value = value;
                UpdateDataField();
            }
        }

        public override bool IsValueEmpty => string.IsNullOrWhiteSpace(((IValueRetriever<string>) this).GetValue());

        public void UpdateDataField()
        {
            Validate();
            var dataField = DataField ?? new StringDataField(BrickId);

            // On a critical error the data field holds no value, and the rejected text is kept in
            // FaultyValue so the constructor can restore it later.
            if (ErrorList.HasDataCriticErrors())
            {
                dataField.Value = null;
                dataField.Meta.FaultyValue = Value;
            }
            else
            {
                dataField.Value = Value;
                dataField.Meta.FaultyValue = null;
            }

            // Calculated marks a value that came from the calculation; manual input is UserEdited.
            dataField.Meta.EditState = Calculation.IsActive
                ? Model.Data.MetaData.FieldMetaData.EditEnum.Calculated
                : Model.Data.MetaData.FieldMetaData.EditEnum.UserEdited;

            DataField = dataField;
        }

        public Calculation<string> Calculation { get; }

        public void DeactivateCalculation()
        {
            Calculation.IsActive = false;
            // Freezes the last calculated result as the manual value, normalised the same way as
            // the setter.
            value = Calculation.Value?.EmptyAsNull()?.Trim();
            UpdateDataField();
        }
    }
}
