/*
 * Declares a field's activity state and edit state, each serialized under a property name kept in
 * MetaKey.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Data.MetaData
{
    public class FieldMetaData : AbstractMetaData
    {
	    [JsonProperty(MetaKey.Server.ActiveState)]
	    public ActivityEnum ActiveState { get; set; }

	    [JsonProperty(MetaKey.Server.EditState)]
	    public EditEnum EditState { get; set; }

        /// <summary>
        /// Keeps the JSON property names in one place. Roaming holds the faulty-value key, and
        /// Server holds the keys used here and in FileFieldMetaData.
        /// </summary>
        protected static class MetaKey
        {
            public static class Roaming
            {
                public const string FaultyValue = "FaultyValue";
            }

            public static class Server
            {
                public const string ActiveState = "ActiveState";
                public const string AudioDuration = "AudioDuration";
                public const string EditState = "EditState";
                public const string OriginalFile = "OriginalFile";
            }
        }

        /// <summary>
        /// Active and UserEdited are the first members, with value zero, so they are the defaults
        /// for new metadata.
        /// </summary>
        public enum ActivityEnum
        {
            Active,
            Inactive
        }

        public enum EditEnum
        {
            UserEdited,
            Calculated
        }
    }
}
