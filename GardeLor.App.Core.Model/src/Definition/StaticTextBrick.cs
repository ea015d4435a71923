/*
 * A static text brick, registered as "StaticText", whose only own setting is its text layout.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition
{
    [Service(typeof(AbstractBrick), "StaticText")]
    public class StaticTextBrick : AbstractBrick
    {
        public override string Type => "StaticText";

        public TextLayoutEnum TextLayout { get; set; }
    }
}
