/*
 * Fallback error the converter creates when a serialized type has no registered match.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.SmapErrors
{
    [Service(typeof(AbstractSmapError), SmapErrorTypes.Unknown)]
    public class UnknownSmapError : AbstractSmapError
    {
        public override string Type => SmapErrorTypes.Unknown;
    }
}
