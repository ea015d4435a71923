/*
 * Exception for a brick whose JSON type could not be resolved, carrying the brick's id and type.
 * The constructor is private, so instances come only from Create, which reads brickId and type
 * from the JSON; e.g. type Video and id b3 give "Type Video for Brick b3 not supported."
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System;
    using Newtonsoft.Json.Linq;
    using Shared.Converter;

    public class BrickNotSupportedException : Exception
    {
        /// <summary>
        /// A null jObject throws ArgumentNullException instead of producing an exception object.
        /// </summary>
        public static BrickNotSupportedException Create(JObject jObject, Exception innerException = null)
        {
            if(jObject == null)
            {
                throw new ArgumentNullException(nameof(jObject));
            }

            var brickId   = jObject.GetValueIgnoreCase<string>("brickId");
            var brickType = jObject.GetValueIgnoreCase<string>("type");

            var msg = "Type " + brickType + " for Brick " + brickId + " not supported.";

            return new BrickNotSupportedException(brickId, brickType, msg, innerException);
        }


        BrickNotSupportedException(string brickId, string brickType, string message, Exception innerException) : base(message, innerException)
        {
            BrickId   = brickId;
            BrickType = brickType;
        }

        public string BrickId { get; }
        public string BrickType { get; }
    }
}
