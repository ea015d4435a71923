/*
 * Page brick whose Type and Service name are "Page", not FormPage; the converter resolves it by
 * that JSON value.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Page")]
    public class FormPage : AbstractBrick, IPage
    {
        public override string Type
        {
            get { return "Page"; }
        }

        public List<Section> Sections
        {
            get;
            set;
        }
    }
}
