/*
 * Identifies a page by its page id, token descriptor and optional data record id. It is the root
 * of the descriptor chain that other descriptors build through Parent.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Model.BrickModules.ModuleDescriptor
{
    public class PageModuleDescriptor: IModuleDescriptor
    {
        public PageModuleDescriptor(
                           [ NotNull ] string pageId,
                           [ NotNull ] TokenDescriptor smapToken,
                           Guid? dataRecordId = null)
        {
            if( pageId == null ) throw new ArgumentNullException(nameof(pageId));
            if( smapToken == null ) throw new ArgumentNullException(nameof(smapToken));

            this.PageId = pageId;
            this.SmapToken = smapToken;
            // DataRecordId defaults to null, and the constructor accepts null as a valid value.
            this.DataRecordId = dataRecordId;
        }


        [JsonProperty]
        public string PageId { get; private set; }

        /// <summary>
        /// Parent is always null, which ends any walk up the Parent chain; it is still serialised,
        /// as null.
        /// </summary>
        [JsonProperty]
        public IModuleDescriptor Parent { get { return null; } }

        [JsonProperty]
        public TokenDescriptor SmapToken { get; private set; }

        [ JsonProperty]
        public Guid? DataRecordId { get; private set; }
    }
}
