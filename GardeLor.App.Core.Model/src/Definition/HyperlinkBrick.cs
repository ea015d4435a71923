/*
 * Non-requirable Hyperlink brick whose target is held as a System.Uri rather than a string.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Hyperlink")]
    public class HyperlinkBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "Hyperlink"; }
        }

        public Uri Url
        {
            get;
            set;
        }
    }
}
