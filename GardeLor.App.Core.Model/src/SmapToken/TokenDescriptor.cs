using System;
using System.Diagnostics;
using Newtonsoft.Json;
using NodaTime;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Model.SmapToken
{
    [DebuggerDisplay("Token {Version}@{TokenId} - {Name}")]
    public class TokenDescriptor : IDescribeSmap, ISmapRelease
    {
        public string Description { get; set; }
        public Instant LastUpdate { get; set; }
        public Guid LogoId { get; set; }

        [JsonIgnore]
        public bool NeedsReinstall { get; set; }

        /// <summary>
        /// The email the smap is linked to 
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// The id of the user to which the smap is linked to
        /// </summary>
        public Guid? UserId { get; set; }

        /// <summary>
        /// The author of the smap 
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Property which indicates if the token was build through the designer app
        /// </summary>
        public bool IsDesignerToken { get; set; }
        
        /// <summary>
        /// Name of the token
        /// </summary>
        public string Name { get; set; }

        public Guid TokenId { get; set; }

        /// <summary>
        /// The version of the token. The version numbers can't be guranteed as the semantic versioning rules are not always followed.
        /// It is recommend to identify a token by its id only.
        /// </summary>
        public VersionInfo Version { get; set; }

        /// <summary>
        /// Designer tokens match by last update time; other tokens match by version. Both must have
        /// the same id and the same designer flag.
        /// </summary>
        public bool Match(TokenDescriptor other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.TokenId.Equals(other.TokenId) == false)
            {
                return false;
            }

            if( this.IsDesignerToken != other.IsDesignerToken)
            {
                return false;
            }

            if( this.IsDesignerToken )
            {
                return this.LastUpdate == other.LastUpdate;
            }

            return Equals(this.Version, other.Version);
        }
    }
}
