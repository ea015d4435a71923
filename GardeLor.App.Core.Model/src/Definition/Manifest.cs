using NodaTime;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Converters;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.Core.Model.Definition
{
    /// <summary>
    /// Package-wide metadata. Its logo is reported first among the definition's assets.
    /// </summary>
    public class Manifest
    {
        // Application name
		public string AppName { get; set; }

		public JalrefenAsset Logo { get; set; }

        // The creator of the model
		public string Author { get; set; }

        // Tenant name
		public string Company { get; set; }
        public Instant LastModified { get; set; }

        /// <summary>
        /// Read from JSON through VersionConverter, so the version is written as a version string.
        /// </summary>
        [JsonConverter(typeof(VersionConverter))]
        public Version RuntimeVersion { get; set; }
    }//public class Manifest

}//namespace GardeLor.App.Core.Model.Definition
