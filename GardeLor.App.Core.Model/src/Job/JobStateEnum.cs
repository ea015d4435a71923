/*
 * The states of a job, written to JSON by name. Renaming a member therefore changes the JSON text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeLor.App.Core.Model.Job
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum JobStateEnum
    {
        Created,
        Executing,
        Finished,
        Failed,
        Retry,
        Removed
    }
}
