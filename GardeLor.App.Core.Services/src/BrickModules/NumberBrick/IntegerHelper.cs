/*
 * Moves an integer number brick's value between its text form and an IntegerDataField.
 * CreateDataField writes the module's Number as a long when its ErrorList reports no data-critical
 * errors. Otherwise it writes a null value and keeps the raw display text in Meta.FaultyValue.
 * ReadDataField prefers that stored text over the number, so a rejected entry comes back exactly
 * as it was typed.
 */
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;

namespace GardeLor.App.Core.Services.BrickModules.NumberBrick
{
    public class IntegerHelper : INumberDataFieldHelper
    {
        private readonly NumberBrickModule numberBrickModule;

        public IntegerHelper(NumberBrickModule numberBrickModule)
        {
            if (numberBrickModule == null)
            {
                throw new System.ArgumentNullException(nameof(numberBrickModule));
            }

            this.numberBrickModule = numberBrickModule;
        }

        public string ReadDataField(IDataField dataField)
        {
            if (dataField == null)
            {
                return null;
            }

            IntegerDataField integerDataField = dataField as IntegerDataField;
            if (integerDataField == null)
            {
                // Only a null field counts as empty; a field of another type throws.
                throw new System.InvalidOperationException( $"DataField has wrong type, given {dataField.GetType()} expected {typeof(IntegerDataField)}");
            }

            var valueAsString = integerDataField.Meta.FaultyValue as string;
            if (valueAsString == null)
            {
                // Plain ToString is used here, without the round-trip format that the decimal
                // helper needs.
                valueAsString = integerDataField.Value?.ToString();
            }

            return valueAsString;
        }

        public double? GetValue()
        {
            // The long value widens to double; magnitudes above 2^53 may lose precision.
            return (this.numberBrickModule.DataField as IntegerDataField)?.Value;
        }

        public IDataField CreateDataField()
        {
            // An existing IntegerDataField is changed in place and keeps its Meta; a new one is
            // made only when the field is missing or of another type.
            if (!(numberBrickModule.DataField is IntegerDataField integerDataField))
            {
                integerDataField = new IntegerDataField(this.numberBrickModule.BrickId);
            }

            if (this.numberBrickModule.ErrorList.HasDataCriticErrors())
            {
                integerDataField.Value = null;
                integerDataField.Meta.FaultyValue = this.numberBrickModule.DisplayValue;
            }
            else
            {
                // The explicit cast truncates toward zero, so 3.7 becomes 3, and a null Number
                // stays null. In an unchecked context a value outside the long range gives an
                // unspecified result instead of throwing.
                integerDataField.Value = (long?)this.numberBrickModule.Number;
                integerDataField.Meta.FaultyValue = null;
            }

            return integerDataField;
        }
    }
}
