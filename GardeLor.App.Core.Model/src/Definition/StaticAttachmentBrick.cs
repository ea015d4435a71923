/*
 * A static attachment brick, registered as "StaticAttachment", that counts as incomplete while it
 * has no asset and otherwise yields that one asset.
 */
using GardeLor.App.Core.Shared.IoC;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Definition
{
    [Service(typeof(AbstractBrick), "StaticAttachment")]
    public class StaticAttachmentBrick : AbstractBrick, ICustomBrickAsset, ICanBeIncomplete
    {
        public override string Type => "StaticAttachment";
        public JalrefenAsset Asset { get; set; }

        /// <summary>
        /// Completeness depends on the asset alone, so setting Asset is enough to complete the
        /// brick.
        /// </summary>
        public bool IsIncomplete => Asset == null;

        public IEnumerable<IAsset> GetAssets()
        {
            if (IsIncomplete)
                yield break;
            
            if (Asset == null)
                yield break;
            
            yield return Asset;
        }
    }
}
