/*
 * A static image brick, registered as "StaticImage", with a caption, a horizontal alignment and a
 * detail-view flag; it is incomplete while ImageAsset is null.
 */
using GardeLor.App.Core.Shared.IoC;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Definition
{
    [Service(typeof(AbstractBrick), "StaticImage")]
    public class StaticImageBrick : AbstractBrick, ICustomBrickAsset, ICanBeIncomplete
    {
        public override string Type => "StaticImage";

        public string Caption { get; set; }

        public enum HorizontalAlignmentEnum
        {
            Left,
            Right,
            Center,
            Stretch
        }

        public HorizontalAlignmentEnum HorizontalAlignment { get; set; }

        public JalrefenAsset ImageAsset { get; set; }

        public bool IsIncomplete => ImageAsset == null;

        public bool DetailViewAvailable { get; set; }

        /// <summary>
        /// Yields nothing for an incomplete brick, so the definition's GetAllAssets skips images
        /// that were never set, and otherwise yields the image as the single asset.
        /// </summary>
        public IEnumerable<IAsset> GetAssets()
        {
            if (IsIncomplete)
                yield break;
            
            if (ImageAsset == null)
                yield break;
            
            yield return ImageAsset;
        }
    }
}
