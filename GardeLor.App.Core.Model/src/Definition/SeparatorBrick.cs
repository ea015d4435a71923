/*
 * Visual Separator brick; Appearance chooses Line or DashedLine, and an unset value is Line, the
 * enum's first member.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Separator")]
    public class SeparatorBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "Separator"; }
        }

        public AppearanceEnum Appearance
        {
            get;
            set;
        }

        public enum AppearanceEnum
        {
            Line,
            DashedLine
        }
    }
}
