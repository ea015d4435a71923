/*
 * Boxes one of four NodaTime date or time types as a single object, so callers can read ValueType
 * to learn which kind was stored.
 */
using NodaTime;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class AnyDateTime
    {
        public AnyDateTime(LocalDate value)
        {
            Value = value;
        }

        public AnyDateTime(LocalDateTime value)
        {
            Value = value;
        }

        public AnyDateTime(OffsetDateTime value)
        {
            Value = value;
        }

        public AnyDateTime(LocalTime value)
        {
            Value = value;
        }

        public object Value { get; }
        
        public System.Type ValueType => Value.GetType();
    }
}
