/*
 * Subscription sources, written to JSON by member name instead of by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeLor.App.Core.Model.Subscription
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SubscriptionSourceEnum
    {
        GardeLor,
        Telekom,
        Apple
    }
}
