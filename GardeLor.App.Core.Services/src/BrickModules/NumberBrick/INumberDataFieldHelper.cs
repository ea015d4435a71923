/*
 * Creates data fields for a number brick, reads a field back as text, and returns the current
 * numeric value, which may be null.
 */
using GardeLor.App.Core.Model.Data;

namespace GardeLor.App.Core.Services.BrickModules.NumberBrick
{
    public interface INumberDataFieldHelper
    {
        IDataField CreateDataField();
        string ReadDataField(IDataField dataField);
        double? GetValue();
    }
}
