/*
 * Tracks the install and error state of one app record, persisted as JSON. Timestamps, tokens and
 * the private error list are serialized. Task counts and every derived flag are JsonIgnore'd and
 * computed from them. SetSmapError keeps errors at most one per type, and the install-state flags
 * (ready, installing, paused) build on token presence, deletion and those errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NodaTime;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapErrors;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Model
{
    public class SmapInfo
    {
        /// <summary>
        /// IgnoreAndPopulate leaves the value out when null on write and supplies the default on
        /// read.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Instant? OpenedByUserOn { get; set; }
        
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Instant? DeletedOn { get; set; }
        
        public Guid TokenId { get; set; }
        
        public string SecurityId { get; set; }

        public string AppName { get; set; }
        
        public string AppAuthor { get; set; }

        /// <summary>
        /// Prefers the server count when known, else the local one: server null and local 3 gives
        /// 3, server 0 gives 0.
        /// </summary>
        [JsonIgnore]
        public int OpenTasksCount => OpenServerTasksCount ?? OpenLocalTasksCount;

        [JsonIgnore]
        public int? OpenServerTasksCount { get; set; }

        [JsonIgnore]
        public int OpenLocalTasksCount { get; set; }

        [JsonIgnore]
        public int LocalTasksCount { get; set; }
        
        public JalrefenAsset LogoAsset { get; set; }
        
        public TokenDescriptor ActiveToken { get; set; }
        
        public TokenDescriptor UpdateToken { get; set; }

        /// <summary>
        /// JsonProperty makes this private list round-trip, and SmapErrorConverter rebuilds each
        /// entry's concrete type.
        /// </summary>
        [JsonProperty]
        private List<AbstractSmapError> Errors { get; } = new List<AbstractSmapError>();

        public bool HasSmapError<TError>()
            where TError : AbstractSmapError
        {
            return this.HasError
                && this.Errors.OfType<TError>().Any();
        }

        public void SetSmapError<TError>(TError smapError)
            where TError : AbstractSmapError
        {
            // Removing first keeps at most one error of this type, which GetSmapError's
            // SingleOrDefault relies on. RemoveAll also matches subclasses of TError.
            this.UnSetSmapError<TError>();
            this.Errors.Add(smapError);
        }

        public void UnSetSmapError<TError>()
            where TError : AbstractSmapError
        {
            this.Errors.RemoveAll(error => error is TError);
        }

        public TError GetSmapError<TError>()
            where TError : AbstractSmapError
        {
            // Throws if more than one matching error exists, for example duplicates read from JSON
            // rather than added through SetSmapError.
            return this.Errors.OfType<TError>().SingleOrDefault();
        }

        /// <summary>
        /// Clears the Errors List
        /// </summary>
        public void ResetErrors()
        {
            this.Errors.Clear();
        }
        
        [JsonIgnore]
        public bool IsLoading { get; set; }
        
        /// <summary>
        /// This property indicated if the current app record was installed through a demo 
        /// </summary>
        [JsonIgnore]
        public bool IsPreview { get; set; }

        [JsonIgnore]
        public bool IsUpdateAvailable => this.UpdateToken != null;
        
        [JsonIgnore]
        public bool IsDeleted => this.DeletedOn != null; 
        
        [JsonIgnore]
        public bool WasAlreadyOpenedByUser => this.OpenedByUserOn != null;
        
        [JsonIgnore]
        public bool IsReadyToInstall => this.ActiveToken == null && this.IsDeleted == false;
        
        [JsonIgnore]
        public bool IsInstallingSmap => this.IsReadyToInstall && this.HasError == false;
        
        /// <summary>
        /// Example: a ready record with only a NoConnection error is paused. With a licence error
        /// it is neither paused nor installing.
        /// </summary>
        [JsonIgnore]
        public bool IsInstallationPaused => this.IsReadyToInstall && this.HasError && this.HasLicenceError == false;

        [JsonIgnore]
        public bool HasLicenceError => this.HasSmapError<LicenceSmapError>();

        [JsonIgnore]
        public bool HasNoConnectionError => this.HasSmapError<NoConnectionSmapError>();

        [JsonIgnore]
        public bool HasClientOutDatedError => this.HasSmapError<ClientOutDatedSmapError>();

        [JsonIgnore]
        public bool HasError => Errors.Count != 0;
        
        [JsonIgnore]
        public bool HasToken => ActiveToken != null || UpdateToken != null;

        /// <summary>
        /// Clears only the dates and tokens. Errors, TokenId, SecurityId and counts are kept, so
        /// ResetErrors must be called separately to clear errors.
        /// </summary>
        public void Reset()
        {
            this.DeletedOn = null;
            this.OpenedByUserOn = null;
            this.ActiveToken = null;
            this.UpdateToken = null;
        }
    }
}
