/*
 * Identifies one iteration of a module by its index and id beneath a required parent descriptor.
 * The JsonProperty attributes on the private setters let Json.NET write and restore all three
 * values.
 */
using System;
using Newtonsoft.Json;


namespace GardeLor.App.Core.Model.BrickModules.ModuleDescriptor
{
    public class IterationModuleDescriptor: IModuleDescriptor
    {
        /// <summary>
        /// Neither the index nor the id is range-checked or checked against an empty Guid; only the
        /// parent is required.
        /// </summary>
        public IterationModuleDescriptor(int iterationIndex, Guid iterationId, IModuleDescriptor parent)
        {
            if( parent == null ) throw new ArgumentNullException(nameof(parent));

            this.Parent = parent;
            this.IterationIndex = iterationIndex;
            this.IterationId = iterationId;
        }  

        [JsonProperty]
        public int IterationIndex { get; private set; }


        [JsonProperty]
        public Guid IterationId { get; private set; }


        [JsonProperty]
        public IModuleDescriptor Parent { get; private set; }
    }
}
