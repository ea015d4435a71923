/*
 * Platforms with fixed numbers. They are still written to JSON by name, not by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeLor.App.Core.Model
{
   
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PlatformEnum
    {
        Android = 0,
        Console = 1,
        iOS = 2,
        Windows = 3,
        WindowsPhone = 4
    }

   
}
