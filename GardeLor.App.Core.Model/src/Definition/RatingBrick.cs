/*
 * Requirable Rating brick with MaxRatingCount and Description; nothing here bounds the count, so 0
 * or negative values pass through.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Rating")]
    public class RatingBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "Rating"; }
        }

        public int MaxRatingCount
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
    }
}
