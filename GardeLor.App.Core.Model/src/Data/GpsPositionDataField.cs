/*
 * Data field for a GPS reading with latitude, longitude and an optional offset timestamp. Unlike
 * the other fields it has no single Value, and both coordinates default to 0 rather than null, so
 * an unset position reads as 0,0.
 */
using NodaTime;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;
using System;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "GpsPosition", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class GpsPositionDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>
    {
        public GpsPositionDataField(string brickId) : base(brickId)
        {
            if (brickId == null) throw new ArgumentNullException(nameof(brickId));
        }

        protected override string GetTypeString()
        {
            return "GpsPosition";
        }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public OffsetDateTime? Timestamp { get; set; }
    }
}
