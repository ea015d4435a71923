/*
 * A requireable sketch brick, registered as "Sketch"; its background image is its only asset, and
 * GetAssets yields nothing when no background is set.
 */
using GardeLor.App.Core.Shared.IoC;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.Converter;
using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Definition
{
    [Service(typeof(AbstractBrick), "Sketch")]
    public class SketchBrick : RequireableAbstractBrick, ICustomBrickAsset
    {
        public override string Type => "Sketch";
        public JalrefenAsset BackgroundImageAsset { get; set; }
        
        public IEnumerable<IAsset> GetAssets()
        {
            if (BackgroundImageAsset != null)
                yield return BackgroundImageAsset;
        }
    }
}
