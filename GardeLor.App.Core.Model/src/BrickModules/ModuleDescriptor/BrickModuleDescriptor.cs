/*
 * Identifies a brick module by its brick id together with the descriptor of its parent, forming a
 * chain toward the root. Both arguments are required. They are serialised through
 * JsonProperty-marked private setters.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.BrickModules.ModuleDescriptor
{
    public class BrickModuleDescriptor: IModuleDescriptor
    {
        public BrickModuleDescriptor( [ JetBrains.Annotations.NotNull] string brickId, [JetBrains.Annotations.NotNull] IModuleDescriptor parent )
        {
            if( brickId == null ) throw new ArgumentNullException(nameof(brickId));
            if( parent == null ) throw new ArgumentNullException(nameof(parent));

            this.BrickId = brickId;
            this.Parent = parent;
        }


        [JsonProperty]
        public string BrickId { get; private set; }

        
        [JsonProperty]
        public IModuleDescriptor Parent { get; private set; }
    }
}
