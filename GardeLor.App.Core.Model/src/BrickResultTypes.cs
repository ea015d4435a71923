/*
 * Defines the string names of the brick result types, grouped into scalar and complex kinds.
 * Because they are const, their values are compiled into any code that references them.
 */
namespace GardeLor.App.Core.Model
{
    public static class BrickResultTypes
    {

        #region Scalar result types
        public const string Object = "Object";
        public const string Integer = "Integer";
        /// <summary>
        /// The member is named Double but its value is "Number", which is the same string as
        /// BrickModuleTypes.Number. A bare string therefore cannot show which of the two sets it
        /// comes from.
        /// </summary>
        public const string Double = "Number";
        public const string Boolean = "Boolean";
        public const string String = "String";
        public const string SingleFile = "SingleFile";
        public const string SingleDateTime = "SingleDateTime";
        public const string SingleLocalDateTime = "SingleLocalDateTime";
        public const string SingleOffsetDateTime = "SingleOffsetDateTime";
        public const string SingleTime = "SingleTime";
        public const string SingleDate = "SingleDate";
        public const string MultiString = "MultiString";
        public const string GpsPosition = "GpsPosition";
        #endregion Scalar result types

        #region Complex result type
        public const string RepeatGroup = "RepeatGroup";
        public const string Period = "Period";
        #endregion Complex result type

    }
}
