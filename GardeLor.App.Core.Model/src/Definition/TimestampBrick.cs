/*
 * A requireable timestamp brick, registered as "Timestamp", that adds nothing beyond its type
 * name.
 */
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition
{
    [Service(typeof(AbstractBrick), "Timestamp")]
    public class TimestampBrick : RequireableAbstractBrick
    {
        public override string Type => "Timestamp";
    }
}
