/*
 * Moves a decimal number brick's value between its text form and a DoubleDataField.
 * CreateDataField writes the parsed number when the module's ErrorList reports no data-critical
 * errors. Otherwise it writes a null value and keeps the raw display text in Meta.FaultyValue.
 * ReadDataField reverses this by preferring that stored text, so a rejected entry such as "12,a"
 * comes back exactly as it was typed.
 */
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;

namespace GardeLor.App.Core.Services.BrickModules.NumberBrick
{
    public class DoubleHelper : INumberDataFieldHelper
    {
        private readonly NumberBrickModule numberBrickModule;

        public DoubleHelper(NumberBrickModule numberBrickModule)
        {
            if (numberBrickModule == null)
            {
                throw new System.ArgumentNullException(nameof(numberBrickModule));
            }

            this.numberBrickModule = numberBrickModule;
        }

        public IDataField CreateDataField()
        {
            // The existing DoubleDataField is changed in place and keeps its Meta; a new one is
            // made only when the field is missing or of another type.
            if (!(this.numberBrickModule.DataField is DoubleDataField doubleDataField))
            {
                doubleDataField = new DoubleDataField(this.numberBrickModule.BrickId);
            }

            if (this.numberBrickModule.ErrorList.HasDataCriticErrors())
            {
                doubleDataField.Value = null;
                doubleDataField.Meta.FaultyValue = this.numberBrickModule.DisplayValue;
            }
            else
            {
                doubleDataField.Value = this.numberBrickModule.Number;
                doubleDataField.Meta.FaultyValue = null;
            }

            return doubleDataField;
        }

        public string ReadDataField(IDataField dataField)
        {
            if (dataField == null)
            {
                // A missing field reads as no text rather than failing.
                return null;
            }

            if (!(dataField is DoubleDataField doubleDataField))
            {
                throw new System.InvalidOperationException($"DataField has wrong type, given {dataField.GetType()} expected {typeof(DoubleDataField)}");
            }

            var valueAsString = doubleDataField.Meta.FaultyValue as string;
            if (valueAsString == null)
            {
                // The round-trip format "r" gives text that parses back to the same double; a null
                // value gives null text.
                valueAsString = doubleDataField.Value?.ToString("r");
            }

            return valueAsString;
        }

        public double? GetValue()
        {
            // Null when DataField is missing or is not a DoubleDataField.
            return (this.numberBrickModule.DataField as DoubleDataField)?.Value;
        }
    }
}
