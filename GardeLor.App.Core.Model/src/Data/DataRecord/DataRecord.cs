/*
 * Extends the record header with the record's list of data fields, which is null until assigned.
 */
using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Data.DataRecord
{
    public class DataRecord : DataRecordHeader
    {
        public List<IDataField> Data { get; set; }
    }    
}
