/*
 * Holds a form definition of pages and a manifest, and walks it lazily: GetAllBricks flattens
 * every section and its nested group bricks depth-first, and GetAllAssets yields the manifest logo
 * first, then the assets of every brick that carries its own.
 */
using System.Collections.Generic;
using System.Linq;

namespace GardeLor.App.Core.Model.Definition
{
    public class JalrefenDefinition
    {
        public int FormatVersion { get; set; }
        public List<IPage> Pages { get; set; }

        public Manifest Manifest { get; set; }

        public IEnumerable<IAsset> GetAllAssets()
        {
            // manifest asset
            if (Manifest?.Logo != null)
                yield return Manifest.Logo;
            
            // definition assets
            foreach (var modelWithAssets in GetAllBricks().OfType<ICustomBrickAsset>())
                foreach (var asset in modelWithAssets.GetAssets())
                    yield return asset;
        }

        /// <summary>
        /// Null Pages gives an empty sequence; otherwise the order is pre-order, with each section
        /// before its bricks and each group before its children.
        /// </summary>
        internal IEnumerable<AbstractBrick> GetAllBricks()
            => Pages?.SelectMany(page => page.Sections)
                          .SelectMany(GetChildBricksRecursive) ??
               Enumerable.Empty<AbstractBrick>();

        private static IEnumerable<AbstractBrick> GetChildBricksRecursive(AbstractBrick brick)
        {
            yield return brick;

            // Only Section, GroupBrick and RepeatGroupBrick have children; a null child list
            // counts as empty, so leaf bricks and empty containers end the recursion.
            var recursiveBricks = (brick switch
            {
                Section section => section.Bricks,
                GroupBrick group => group.Bricks,
                RepeatGroupBrick group => group.Bricks,
                _ => Enumerable.Empty<AbstractBrick>()
            }) ?? Enumerable.Empty<AbstractBrick>();

            foreach (var child in recursiveBricks)
            foreach (var recursiveChild in GetChildBricksRecursive(child))
                yield return recursiveChild;
        }
    }

}//namespace GardeLor.App.Core.Model.Definition
