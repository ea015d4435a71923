/*
 * Page brick whose Type and Service name are both AboutPage, holding its content as a list of
 * Section objects for IPage.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "AboutPage")]
    public class AboutPage : AbstractBrick, IPage
    {
        public override string Type
        {
            get { return "AboutPage"; }
        }

        public List<Section> Sections
        {
            get;
            set;
        }
    }
}
