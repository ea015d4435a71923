/*
 * Page brick typed PrivacyPage, built like AboutPage, ContentPage and FormPage: a list of Section
 * objects.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "PrivacyPage")]
    public class PrivacyPage : AbstractBrick, IPage
    {
        public override string Type
        {
            get { return "PrivacyPage"; }
        }

        public List<Section> Sections
        {
            get;
            set;
        }
    }
}
