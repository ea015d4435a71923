/*
 * Data field that holds a time of day kept to whole minutes, identified by the type string
 * "SingleTime". Unlike the other single-value fields here, it does not implement
 * ISingleValueField.
 */
using NodaTime;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "SingleTime", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SingleTimeDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>
    {
        public SingleTimeDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "SingleTime";
        }
        
        /// <summary>
        /// Defaults to midnight until a value is set.
        /// </summary>
        private LocalTime value;

        /// <summary>
        /// Only hours and minutes are kept. Seconds and milliseconds are cut off.
        /// </summary>
        public LocalTime Value
        {
            get => value;
            set
            {
                // Deconstruction yields hour, minute and second; the second is discarded and
                // sub-second parts are not part of it, so setting 14:35:59.500 stores 14:35:00.
                var (hours, minutes, _) = value;
                this.value = new LocalTime(hours, minutes);
            }
        }
    }
}
