/*
 * Backs a number brick with the user's raw text and an optional formula calculation, and turns
 * whichever applies into an integer or decimal data field. The helper chosen by NumberType reads
 * text out of a field and builds fields from Number and the error state. The Calculation calls
 * UpdateDataField whenever it is active and its value changes. Editing DisplayValue or calling
 * DeactivateCalculation switches the calculation off. The EditState written into each field
 * records which source was used, and Calculation.Init reads it to restore that choice when the
 * field is loaded again.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.BrickModules.Calculation;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules.NumberBrick
{
    [System.Diagnostics.DebuggerDisplay("{Brick.BrickId} - {Brick.Label} : {DisplayValue}")]
    [Service(typeof(IBrickModule), "Number", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class NumberBrickModule : AbstractBrickModule<Model.Definition.NumberBrick, IDataField>,
        IValueRetriever<double?>, ICalculatable<double?>
    {
        private readonly INumberDataFieldHelper numberDataFieldHelper;
        /// <summary>
        /// Raw text as last entered or as read from the field; it is hidden while the calculation
        /// is active.
        /// </summary>
        private string value;

        public NumberBrickModule(Model.Definition.NumberBrick brick, IDataField dataField, IContainerModule parent, CalculationFactory calculationFactory)
            : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new System.ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new System.ArgumentNullException(nameof(parent));
            }

            if (calculationFactory == null)
            {
                throw new System.ArgumentNullException(nameof(calculationFactory));
            }

            this.numberDataFieldHelper = this.CreateHelper();
            // A DataField of the wrong type for this NumberType throws here, and a null field
            // gives null text.
            value = this.numberDataFieldHelper.ReadDataField(dataField);

            // Calculation is assigned before Init because Init can call UpdateDataField, which
            // reads Calculation.IsActive.
            Calculation = calculationFactory.Create(this);
            Calculation.Init(brick.ValueSource);
        }

        public string CalculatedValueAsString => Calculation.Value?.ToString(System.Globalization.CultureInfo.CurrentCulture);

        public Calculation.Calculation<double?> Calculation { get; }

        public string DisplayValue
        {
            get
            {
                return Calculation.IsActive ? CalculatedValueAsString : value;
            }
            set
            {
                // Compared with the stored raw text, not with the calculated text being shown.
                if (this.value == value)
                {
                    return;
                }

                if (Calculation.IsActive)
                {
                    // Switching off first means the watcher callback no longer writes the field.
                    // Only the update below runs, and it marks the field UserEdited.
                    Calculation.IsActive = false;
                }

                this.value = value;
                this.UpdateDataField();
            }
        }

        public double? Number
        {
            get
            {
                if (DisplayValue.IsNullOrWhiteSpace())
                {
                    return null;
                }

                // TryParse uses the current culture, the same one CalculatedValueAsString formats
                // with, so calculated values parse back; text such as "abc" gives null.
                if (!double.TryParse(DisplayValue, out var result))
                {
                    return null;
                }

                return result;
            }
        }

        public void UpdateDataField()
        {
            this.Validate();

            IDataField dataField = this.numberDataFieldHelper.CreateDataField();
            // Both helpers always return a field, so Meta is set directly; this flag decides
            // whether Calculation.Init starts the calculation as active.
            dataField.Meta.EditState = Calculation.IsActive
                ? FieldMetaData.EditEnum.Calculated
                : FieldMetaData.EditEnum.UserEdited;

            this.DataField = dataField;
        }

        /// <summary>
        /// Also empty when the field holds a faulty entry, since the helpers then store a null
        /// value.
        /// </summary>
        public override bool IsValueEmpty => !((IValueRetriever<double?>)this).GetValue().HasValue;

        double? IValueRetriever<double?>.GetValue()
        {
            return this.numberDataFieldHelper.GetValue();
        }

        public void CheckAndReadDataField()
        {
            // Reloads the raw text from the current field; a field of the wrong type throws.
            value = numberDataFieldHelper.ReadDataField(DataField);
        }

        protected override IModuleValidator CreateNewValidator()
        {
            return new NumberBrickModuleValidator(this);
        }

        protected override void DataFieldCleared()
        {
            value = this.numberDataFieldHelper.ReadDataField(DataField);
        }

        private INumberDataFieldHelper CreateHelper()
        {
            switch (this.Brick.NumberType)
            {
                case NumberTypeEnum.Integer:
                    return new IntegerHelper(this);

                case NumberTypeEnum.Decimal:
                    return new DoubleHelper(this);

                default:
                    // Any other number type makes construction fail.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public void DeactivateCalculation()
        {
            // Without a formula the setter ignores this, and value becomes null because
            // Calculation.Value is then the default. Otherwise the last computed value is kept as
            // the user's text and stored as UserEdited.
            Calculation.IsActive = false;
            value = CalculatedValueAsString;
            this.UpdateDataField();
        }
    }
}
