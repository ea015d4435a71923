/*
 * Page brick typed ContentPage with the same shape as the other IPage bricks: a list of Section
 * objects.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "ContentPage")]
    public class ContentPage : AbstractBrick, IPage
    {
        public override string Type
        {
            get { return "ContentPage"; }
        }

        public List<Section> Sections
        {
            get;
            set;
        }
    }
}
