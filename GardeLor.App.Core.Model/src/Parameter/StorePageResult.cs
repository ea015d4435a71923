/*
 * Plain data object for a store page result. Only MinRuntimeVersion needs a custom converter:
 * Json.NET's VersionConverter maps System.Version to and from a string such as "2.1.0".
 */
namespace GardeLor.App.Core.Model.Parameter
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public sealed class StorePageResult
    {
        public string SecurityId { get; set; }
        public string UserEmail { get; set; }
        public Guid TokenId { get; set; }
        public string Description { get; set; }
        public string Publisher { get; set; }
        public string SmapName { get; set; }
        
        [JsonConverter(typeof(VersionConverter))]
        public Version MinRuntimeVersion { get; set; }
        
        public bool IsEditVersion { get; set; }
    }
}
