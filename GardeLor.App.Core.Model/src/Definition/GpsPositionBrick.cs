/*
 * Requirable GpsPosition brick; RecordTimestamp is a flag kept in the definition, false unless the
 * JSON sets it.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "GpsPosition")]
    public class GpsPositionBrick : RequireableAbstractBrick
    {
        public bool RecordTimestamp
        {
            get; set;
        }

        public override string Type
        {
            get { return "GpsPosition"; }
        }
    }
}
